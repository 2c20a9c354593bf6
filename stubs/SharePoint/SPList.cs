// Stand-in for the SharePoint server object model: lists and list items, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPListCollection : IEnumerable
    {
        private readonly SPWeb _web;
        private readonly List<SPList> _lists = new List<SPList>();

        internal SPListCollection(SPWeb web)
        {
            _web = web;
        }

        public SPList this[string title] =>
            TryGetList(title) ?? throw new ArgumentException($"List '{title}' does not exist at site with URL '{_web.Url}'.");

        public SPList this[Guid id] =>
            _lists.FirstOrDefault(list => list.ID == id) ?? throw new ArgumentException($"List {id} does not exist at site with URL '{_web.Url}'.");

        /// <summary>
        /// Returns null when no list has the title.
        /// </summary>
        public SPList TryGetList(string title)
        {
            return _lists.FirstOrDefault(list => list.Title == title);
        }

        public SPList Add(string title)
        {
            var list = new SPList(_web, title);
            _lists.Add(list);
            return list;
        }

        public IEnumerator GetEnumerator()
        {
            return _lists.GetEnumerator();
        }
    }

    public class SPList
    {
        internal SPList(SPWeb web, string title)
        {
            ParentWeb = web;
            Title = title;
        }

        public Guid ID { get; } = Guid.NewGuid();
        public string Title { get; }
        public SPWeb ParentWeb { get; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();
        private readonly List<SPListItem> _items = new List<SPListItem>();

        public SPListItem AddItem()
        {
            // The item gets an ID and is kept at once. In SharePoint, AddItem returns an unsaved
            // item whose ID stays 0 until its Update.
            var item = new SPListItem(_items.Count + 1);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Does nothing, whereas SharePoint saves the list's changes here.
        /// </summary>
        public void Update()
        {
        }
    }

    public class SPListItem
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        internal SPListItem(int id)
        {
            ID = id;
        }

        public int ID { get; }

        /// <summary>
        /// Reading a field that the item does not have throws.
        /// </summary>
        public object this[string fieldName]
        {
            get => _fields.TryGetValue(fieldName, out var value) ? value : throw new ArgumentException($"Field '{fieldName}' does not exist.");
            set => _fields[fieldName] = value;
        }
    }
}
