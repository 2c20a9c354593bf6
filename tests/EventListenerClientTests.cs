/*
 * xUnit tests of EventListenerClient against the in-memory SharePoint classes. They cover creating
 * receiver definitions on a list or on the web, reading them back filtered by name, scope and
 * list, and deleting them by event or by name. xUnit makes a new instance per test, so each test
 * has its own client and a web at a URL made unique by a new Guid, holding the lists Tasks and
 * Documents. Webs live for the whole process, so the Guid keeps one test's receivers out of
 * another's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMate.Triggers.SPEventListener;
using Microsoft.SharePoint;
using Xunit;
using static AutoMate.Triggers.SPEventListener.EventListenerClient;

public class EventListenerClientTests
{
    private readonly EventListenerClient _client = new EventListenerClient();
    private readonly string _siteUrl = "http://localhost/sites/" + Guid.NewGuid();
    private readonly SPWeb _web;

    public EventListenerClientTests()
    {
        _web = new SPSite(_siteUrl).OpenWeb();
        _web.Lists.Add("Tasks");
        _web.Lists.Add("Documents");
    }

    /// <summary>
    /// Gives the receiver class expected for an event type, chosen by the prefix of its name. For
    /// example, ItemAdded gives ItemEvents, FieldAdded and ListDeleted give ListEvents, and
    /// anything left over, such as GroupAdded, gives SecurityEvents.
    /// </summary>
    private static string HandlerOf(SPEventReceiverType type)
    {
        var name = type.ToString();
        return name.StartsWith("Item") ? typeof(ItemEvents).FullName
            : name.StartsWith("Field") || name.StartsWith("List") ? typeof(ListEvents).FullName
            : name.StartsWith("Workflow") ? typeof(WorkflowEvents).FullName
            : name.StartsWith("Email") ? typeof(EmailEvents).FullName
            : typeof(SecurityEvents).FullName;
    }

    [Fact]
    public void CreateAddsADefinitionForEachEventNameOnAListOrTheWeb()
    {
        // Every event name, in declaration order, goes on Tasks. The assertion then expects one
        // definition per name, back in that same order.
        var names = Enum.GetNames(typeof(SPEventReceiverType)).ToList();
        _client.CreateEventListener("trigger", _siteUrl, ScopeType.List, "Tasks", names, "9705;trigger");
        _client.CreateEventListener("trigger", _siteUrl, ScopeType.Web, null, new List<string> { "GroupAdded" }, "9705;web");

        var onList = _web.Lists["Tasks"].EventReceivers.Cast<SPEventReceiverDefinition>().ToList();
        Assert.Equal(names, onList.Select(d => d.Type.ToString()));
        var onWeb = Assert.Single(_web.EventReceivers.Cast<SPEventReceiverDefinition>());
        Assert.Equal(SPEventReceiverType.GroupAdded, onWeb.Type);
        Assert.Equal("9705;web", onWeb.Data);
        foreach (var definition in onList.Append(onWeb))
        {
            Assert.Equal("trigger", definition.Name);
            Assert.Equal(HandlerOf(definition.Type), definition.Class);
            Assert.Equal(typeof(EventListenerClient).Assembly.FullName, definition.Assembly);
            // These are expected to be the same for every definition, whatever the scope or event.
            Assert.Equal(1000, definition.SequenceNumber);
            Assert.Equal(SPEventReceiverSynchronization.Asynchronous, definition.Synchronization);
        }
        Assert.All(onList, d => Assert.Equal("9705;trigger", d.Data));
        // A list-scoped create is expected to touch only the named list.
        Assert.Empty(_web.Lists["Documents"].EventReceivers);
    }

    [Fact]
    public void CreateRefusesABlankTitleAnUnknownListAndAnUnknownEventName()
    {
        var events = new List<string> { "ItemAdded" };
        // A title of only white space is refused with ArgumentNullException. A title that names no
        // list is refused with ArgumentException instead.
        Assert.Throws<ArgumentNullException>(() => _client.CreateEventListener("t", _siteUrl, ScopeType.List, " ", events, "1;t"));
        Assert.Throws<ArgumentException>(() => _client.CreateEventListener("t", _siteUrl, ScopeType.List, "Missing", events, "1;t"));
        // A null name reads receivers of every name, so this shows neither failed call left
        // anything on any list.
        Assert.Empty(_client.GetEventListeners(null, _siteUrl, ScopeType.Web | ScopeType.List));

        // Event names must match the enum's case when creating. Because the web stays empty, the
        // refusal comes before anything is stored.
        Assert.Throws<ArgumentException>(() => _client.CreateEventListener("t", _siteUrl, ScopeType.Web, null, new List<string> { "itemadded" }, "1;t"));
        Assert.Empty(_web.EventReceivers);
    }

    [Fact]
    public void GetFiltersByNameAndScope()
    {
        _client.CreateEventListener("a", _siteUrl, ScopeType.Web, null, new List<string> { "GroupAdded" }, "1;a");
        _client.CreateEventListener("a", _siteUrl, ScopeType.List, "Documents", new List<string> { "ItemAdded" }, "1;a");
        _client.CreateEventListener("a", _siteUrl, ScopeType.List, "Tasks", new List<string> { "ItemDeleted" }, "1;a");
        _client.CreateEventListener("b", _siteUrl, ScopeType.List, "Tasks", new List<string> { "FieldAdded" }, "1;b");

        var both = _client.GetEventListeners("a", _siteUrl, ScopeType.Web | ScopeType.List);
        // Documents got its receiver before Tasks, yet Tasks comes first. The list receivers
        // therefore follow the web's list order, and web receivers come last. A web receiver's
        // List is empty, hence the leading space.
        Assert.Equal(new[] { "Tasks ItemDeleted List", "Documents ItemAdded List", " GroupAdded Web" },
            both.Select(r => $"{r.List} {r.Event} {r.Scope}"));
        Assert.All(both, r => Assert.Equal(_siteUrl, r.SiteUrl));

        Assert.Equal(new[] { "ItemDeleted", "FieldAdded" }, _client.GetEventListeners(null, _siteUrl, ScopeType.List, "Tasks").Select(r => r.Event));
        // Leaving out the list title searches every list, which finds only b's FieldAdded.
        Assert.Equal("b", Assert.Single(_client.GetEventListeners("b", _siteUrl, ScopeType.List)).Name);
        // An unknown list gives an empty result here, where create throws.
        Assert.Empty(_client.GetEventListeners("a", _siteUrl, ScopeType.List, "Missing"));
    }

    [Fact]
    public void DeleteRemovesTheNamedEventsOrEveryReceiverOfTheName()
    {
        var events = new List<string> { "ItemAdded", "ItemUpdated", "ItemDeleted" };
        _client.CreateEventListener("a", _siteUrl, ScopeType.List, "Tasks", events, "1;a");
        _client.CreateEventListener("b", _siteUrl, ScopeType.List, "Tasks", events, "1;b");
        _client.CreateEventListener("a", _siteUrl, ScopeType.Web, null, new List<string> { "GroupAdded", "GroupDeleted" }, "1;a");

        // Unlike create, delete matches event names regardless of case, so "itemadded" removes
        // ItemAdded. Only a's receivers go; b's identical events stay.
        _client.DeleteEventListeners("a", _siteUrl, ScopeType.List, "Tasks", "itemadded", "ItemDeleted");
        Assert.Equal(new[] { "a ItemUpdated", "b ItemAdded", "b ItemUpdated", "b ItemDeleted" },
            _client.GetEventListeners(null, _siteUrl, ScopeType.List, "Tasks").Select(r => $"{r.Name} {r.Event}"));

        // Deleting on a list that does not exist is expected to do nothing rather than throw.
        _client.DeleteEventListeners("a", _siteUrl, ScopeType.List, "Missing");
        _client.DeleteEventListeners("a", _siteUrl, ScopeType.Web, null);
        _client.DeleteEventListeners("b", _siteUrl, ScopeType.List, "Tasks");
        Assert.Equal(new[] { "a ItemUpdated" }, _client.GetEventListeners(null, _siteUrl, ScopeType.Web | ScopeType.List).Select(r => $"{r.Name} {r.Event}"));
    }
}
