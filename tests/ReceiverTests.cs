/*
 * End-to-end xUnit tests of the receiver classes. Each test builds SharePoint event properties by
 * hand, calls a receiver method directly, and takes from a queue what the EventListenerService
 * class received over net.tcp. The Listener fixture is made once and shared by every test in the
 * class, so all events pass through one queue. Each test takes its own events with Next in the
 * order it raised them, while still getting its own web under a new Guid URL. The last two tests
 * cover a listener that is not running and SPEventService's checks on its data and state.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AutoMate.Triggers.SPEventListener;
using AutoMate.Triggers.SPEventListener.Service;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Xunit;

/// <summary>
/// Hosts the listener on a free loopback port for the receivers to send to.
/// </summary>
public sealed class Listener : IDisposable
{
    public const string Name = "tests";
    /// <summary>
    /// Events arrive on a service thread. The queue lets Next on the test thread wait for them.
    /// </summary>
    private readonly BlockingCollection<EventProperties> _received = new BlockingCollection<EventProperties>();
    private readonly ServiceHost _host;

    public Listener()
    {
        Port = FreePort();
        // The queue's Add is the service's callback, so each SendNotification adds one entry.
        _host = new EventListenerService(_received.Add).Open(Port, Name);
    }

    public int Port { get; }
    public string ReceiverData => SPEventService.CreateReceiverData(Port, Name);

    public static int FreePort()
    {
        // Binding to port 0 makes the system pick an unused loopback port. The probe is stopped
        // before returning, so the port is known to be free only at that moment.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public EventProperties Next()
    {
        // Waits at most 10 seconds. If nothing arrives, the assertion fails the test with the
        // message instead of blocking forever.
        Assert.True(_received.TryTake(out var properties, TimeSpan.FromSeconds(10)), "no event reached the listener");
        return properties;
    }

    public void Dispose()
    {
        // Not Abort: under Mono that leaves the listener accepting on a stopped socket, which
        // ends the process.
        _host.Close();
    }
}

public class ReceiverTests : IClassFixture<Listener>
{
    private readonly Listener _listener;
    private readonly string _siteUrl = "http://localhost/sites/" + Guid.NewGuid();
    private readonly SPWeb _web;
    private readonly SPList _list;

    public ReceiverTests(Listener listener)
    {
        _listener = listener;
        _web = new SPSite(_siteUrl).OpenWeb();
        _list = _web.Lists.Add("Tasks");
    }

    [Fact]
    public void ItemEventsSendTheItemTitleAndTheFileOfTheAfterOrElseTheBeforeUrl()
    {
        var item = _list.AddItem();
        item["Title"] = "Report";
        // With both URLs set, File is expected to be AfterUrl's last segment, "new.txt", and
        // AfterURL the whole URL. ItemID is "1" because this is the first item on a new list.
        new ItemEvents().ItemAdded(new SPItemEventProperties { EventType = SPEventReceiverType.ItemAdded, ReceiverData = _listener.ReceiverData,
            WebUrl = _siteUrl, ListTitle = "Tasks", ListItemId = item.ID, ListItem = item, AfterUrl = "Docs/new.txt", BeforeUrl = "Docs/old.txt" });
        var added = _listener.Next();
        Assert.Equal(new[] { _siteUrl, "Tasks", "ItemAdded", "1", "Report", _listener.ReceiverData, "new.txt", "Docs/new.txt" },
            new[] { added.SiteURL, added.ListTitle, added.EventName, added.ItemID, added.ItemTitle, added.EventData, added.File, added.AfterURL });

        // With no ListItem and no AfterUrl, ItemTitle is expected to be an empty string, and File
        // falls back to BeforeUrl. That URL has no slash, so it is sent as it is.
        new ItemEvents().ItemDeleted(new SPItemEventProperties { EventType = SPEventReceiverType.ItemDeleted, ReceiverData = _listener.ReceiverData,
            WebUrl = _siteUrl, ListTitle = "Tasks", ListItemId = 7, BeforeUrl = "old.txt" });
        var deleted = _listener.Next();
        Assert.Equal(new[] { "ItemDeleted", "7", "", "old.txt" }, new[] { deleted.EventName, deleted.ItemID, deleted.ItemTitle, deleted.File });
    }

    [Fact]
    public void ListEventsSendTheField()
    {
        new ListEvents().FieldAdded(new SPListEventProperties { EventType = SPEventReceiverType.FieldAdded, ReceiverData = _listener.ReceiverData,
            WebUrl = _siteUrl, ListTitle = "Tasks", FieldName = "Status", FieldXml = "<Field Name=\"Status\" />" });
        var sent = _listener.Next();
        Assert.Equal(new[] { _siteUrl, "Tasks", "FieldAdded", _listener.ReceiverData, "Status", "<Field Name=\"Status\" />" },
            new[] { sent.SiteURL, sent.ListTitle, sent.EventName, sent.EventData, sent.FieldName, sent.FieldXml });
    }

    [Fact]
    public void SecurityEventsLookUpNamesAndLeaveMissingIdsEmpty()
    {
        // On this fresh web the group takes principal id 1, the user 2 and the role 1.
        var group = _web.SiteGroups.Add("Members");
        var user = _web.SiteUsers.Add("domain\\someone");
        var role = _web.RoleDefinitions.Add("Contribute");
        SPSecurityEventProperties Properties(SPEventReceiverType type) =>
            new SPSecurityEventProperties { EventType = type, ReceiverData = _listener.ReceiverData, WebFullUrl = _siteUrl };

        var assignment = Properties(SPEventReceiverType.RoleAssignmentAdded);
        // PrincipalId holds the group's id, so the message is expected to carry it as GroupId with
        // the group's name and an empty UserId. The permissions go as the text "5".
        assignment.PrincipalId = group.ID;
        assignment.RoleDefinitionId = role.ID;
        assignment.RoleDefinitionPermissions = 5;
        new SecurityEvents().RoleAssignmentAdded(assignment);
        var sent = _listener.Next();
        Assert.Equal(new[] { "RoleAssignmentAdded", _siteUrl, group.ID.ToString(), "Members", "", role.ID.ToString(), "Contribute", "5" },
            new[] { sent.EventName, sent.SiteURL, sent.GroupId, sent.GroupName, sent.UserId, sent.RoleDefinitionId, sent.RoleDefinitionName, sent.RoleDefinitionPermissions });

        var groupUser = Properties(SPEventReceiverType.GroupUserAdded);
        groupUser.GroupId = group.ID;
        groupUser.GroupUserId = user.ID;
        // GroupUserId is looked up on the web's users, so both the user's id and the login name
        // are expected in the message.
        new SecurityEvents().GroupUserAdded(groupUser);
        sent = _listener.Next();
        Assert.Equal(new[] { group.ID.ToString(), "Members", user.ID.ToString(), "domain\\someone" }, new[] { sent.GroupId, sent.GroupName, sent.UserId, sent.UserName });

        // With every id left at 0, the ids are expected empty. The given GroupName is still sent,
        // but RoleDefinitionName and the permissions are expected empty although they are set.
        var noIds = Properties(SPEventReceiverType.GroupDeleted);
        noIds.GroupName = "Old";
        noIds.RoleDefinitionName = "Read";
        noIds.RoleDefinitionPermissions = 5;
        new SecurityEvents().GroupDeleted(noIds);
        sent = _listener.Next();
        Assert.Equal(new[] { "GroupDeleted", "", "Old", "", "", "", "" },
            new[] { sent.EventName, sent.GroupId, sent.GroupName, sent.UserId, sent.RoleDefinitionId, sent.RoleDefinitionName, sent.RoleDefinitionPermissions });
    }

    [Fact]
    public void WorkflowEventsLookUpTheListTitleOrSendItsId()
    {
        var association = Guid.NewGuid();
        var instance = Guid.NewGuid();
        SPWorkflowEventProperties Properties(Guid listId) => new SPWorkflowEventProperties { EventType = SPEventReceiverType.WorkflowStarted,
            ReceiverData = _listener.ReceiverData, WebUrl = _siteUrl, ListId = listId, ItemId = 3, AssociationId = association, AssociationName = "Approval", InstanceId = instance };

        // ListId names Tasks, so ListTitle is expected to be its title. The association and
        // instance Guids go as text in WorkflowId and WorkflowInstanceId.
        new WorkflowEvents().WorkflowStarted(Properties(_list.ID));
        var sent = _listener.Next();
        Assert.Equal(new[] { _siteUrl, "Tasks", "WorkflowStarted", "3", association.ToString(), "Approval", instance.ToString() },
            new[] { sent.SiteURL, sent.ListTitle, sent.EventName, sent.ItemID, sent.WorkflowId, sent.WorkflowName, sent.WorkflowInstanceId });

        var unknown = Guid.NewGuid();
        // A list id that no list has is expected to come through as the Guid's text in ListTitle
        // rather than fail the send.
        new WorkflowEvents().WorkflowCompleted(Properties(unknown));
        Assert.Equal(unknown.ToString(), _listener.Next().ListTitle);
    }

    [Fact]
    public void EmailEventsSendTheListOfTheMail()
    {
        // Only the list is passed, yet the message is expected to carry the site URL of the list's
        // web.
        new EmailEvents().EmailReceived(_list, new SPEmailMessage(), _listener.ReceiverData);
        var sent = _listener.Next();
        Assert.Equal(new[] { _siteUrl, "Tasks", "EmailReceived", _listener.ReceiverData }, new[] { sent.SiteURL, sent.ListTitle, sent.EventName, sent.EventData });
    }

    [Fact]
    public void AReceiverWhoseListenerIsNotRunningReturns()
    {
        // Nothing listens on a port FreePort has just released. The test passes if both receiver
        // methods return without throwing.
        var data = SPEventService.CreateReceiverData(Listener.FreePort(), Listener.Name);
        new ListEvents().ListDeleted(new SPListEventProperties { EventType = SPEventReceiverType.ListDeleted, ReceiverData = data, WebUrl = _siteUrl });
        new EmailEvents().EmailReceived(_list, new SPEmailMessage(), data);
    }

    [Fact]
    public void EventServiceRefusesBadDataAndMisuse()
    {
        using (var service = new SPEventService())
        {
            // Receiver data must be two parts split by ';', the first a number. Blank data throws
            // ArgumentNullException, while one part, three parts or a non-numeric port throw
            // FormatException.
            Assert.Throws<ArgumentNullException>(() => service.Open(" "));
            Assert.Throws<FormatException>(() => service.Open("9705"));
            Assert.Throws<FormatException>(() => service.Open("9705;a;b"));
            Assert.Throws<FormatException>(() => service.Open("port;name"));
            // Send before a successful Open is refused.
            Assert.Throws<InvalidOperationException>(() => service.Send(new EventProperties()));

            service.Open(_listener.ReceiverData);
            // Once the service is open, opening it again is refused, even with another name.
            Assert.Throws<InvalidOperationException>(() => service.Open(_listener.Port, "other"));
            Assert.Equal(SPEventService.CreateAddress(_listener.Port, Listener.Name), service.Address);

            // After this Dispose, Send and Open throw ObjectDisposedException. The using block
            // then disposes a second time, which is expected not to throw.
            service.Dispose();
            Assert.Throws<ObjectDisposedException>(() => service.Send(new EventProperties()));
            Assert.Throws<ObjectDisposedException>(() => service.Open(_listener.ReceiverData));
        }
    }
}
