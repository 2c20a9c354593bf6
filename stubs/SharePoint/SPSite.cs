// Stand-in for the SharePoint server object model: sites, webs and elevated code, kept in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Opens the web at a URL; every SPSite for the same URL in one process opens the same web,
    /// so what one adds the next one sees.
    /// </summary>
    public class SPSite : IDisposable
    {
        private static readonly Dictionary<string, SPWeb> Webs = new Dictionary<string, SPWeb>(StringComparer.OrdinalIgnoreCase);
        private readonly string _url;

        public SPSite(string url)
        {
            _url = url ?? throw new ArgumentNullException(nameof(url));
        }

        public SPWeb OpenWeb()
        {
            lock (Webs)
            {
                if (!Webs.TryGetValue(_url, out var web))
                {
                    web = new SPWeb(_url);
                    Webs.Add(_url, web);
                }
                return web;
            }
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        // Groups and users share one id space, as a principal id may name either.
        private int _lastPrincipalId;

        internal SPWeb(string url)
        {
            Url = url;
            Lists = new SPListCollection(this);
            SiteGroups = new SPGroupCollection(this);
            SiteUsers = new SPUserCollection(this);
        }

        public string Url { get; }
        public SPListCollection Lists { get; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();
        public SPRoleDefinitionCollection RoleDefinitions { get; } = new SPRoleDefinitionCollection();
        public SPGroupCollection SiteGroups { get; }
        public SPUserCollection SiteUsers { get; }

        internal int NextPrincipalId()
        {
            return ++_lastPrincipalId;
        }

        /// <summary>
        /// Content is kept as it changes, so there is nothing left to save.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// There are no accounts here, so the code runs as it is.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}
