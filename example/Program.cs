// Plays the SharePoint host's part around the automation server's calls to EventListenerClient:
// it adds receivers, raises each one as the host would, and removes them again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using AutoMate.Triggers.SPEventListener;
using AutoMate.Utilities.v11;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using static AutoMate.Triggers.SPEventListener.EventListenerClient;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 3 || args.Length > 4)
        {
            Console.Error.WriteLine("usage: Example.exe SITE_URL LIST_TITLE NAME [PORT]");
            return 2;
        }
        string siteUrl = args[0], listTitle = args[1], name = args[2];
        var port = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : InfoManagerConstants.SHAREPOINT_LISTENER_TCPPORT;

        // 1. Content of the stand-in web.
        var web = new SPSite(siteUrl).OpenWeb();
        // SPSite for one URL opens the same in-memory web anywhere in the process, so this list,
        // item, group, user and role are seen by any later SPSite opened for siteUrl.
        var list = web.Lists.Add(listTitle);
        var item = list.AddItem();
        item["Title"] = "First item";
        // Groups and users take ids from one counter on the web, so on a fresh web the group gets
        // 1 and the user 2. The role gets 1 from its own collection, and the item gets 1 as the
        // first on a new list.
        var group = web.SiteGroups.Add("Example Members");
        var user = web.SiteUsers.Add("example\\user");
        var role = web.RoleDefinitions.Add("Contribute");

        // 2. The automation server adds its receivers.
        var client = new EventListenerClient();
        // Every definition below carries this same data, so each receiver sends to the one address
        // that EventListenerService opens for this port and name.
        var data = SPEventService.CreateReceiverData(port, name);
        // A list-scoped create needs the title of an existing list. The web-scoped call below
        // passes null for it.
        client.CreateEventListener(name, siteUrl, ScopeType.List, listTitle,
            new List<string> { "ItemAdded", "ItemUpdated", "ItemDeleted", "FieldAdded", "ListDeleted", "WorkflowStarted", "EmailReceived" }, data);
        client.CreateEventListener(name, siteUrl, ScopeType.Web, null,
            new List<string> { "GroupAdded", "GroupUserAdded", "RoleAssignmentAdded" }, data);

        // 3. and lists them.
        var receivers = client.GetEventListeners(name, siteUrl, ScopeType.Web | ScopeType.List);
        // Combining scopes with | lists both in one call. The tests expect list receivers first,
        // then web ones.
        foreach (var receiver in receivers)
        {
            Console.WriteLine($"{receiver.Scope} {receiver.List} {receiver.Event} {receiver.Class} {receiver.Data}");
        }

        // 4. The host raises each receiver: the class named by the definition, the method named by
        // its event, and the definition's data as ReceiverData.
        foreach (var receiver in receivers)
        {
            // Assembly.Load takes the full assembly name stored on the definition, and
            // CreateInstance takes the full class name, so every event gets a fresh receiver
            // object.
            var instance = Assembly.Load(receiver.Assembly).CreateInstance(receiver.Class);
            // Enum.Parse without ignoreCase needs the stored event name to match a member exactly
            // in case.
            var type = (SPEventReceiverType)Enum.Parse(typeof(SPEventReceiverType), receiver.Event);
            object[] arguments;
            // Arguments are picked by the receiver's base class. The email receiver, whose method
            // takes a list, a message and the data rather than one properties object, is the
            // default case.
            switch (instance)
            {
                case SPItemEventReceiver _:
                    // AfterUrl ends in a file name because the item receiver sends the URL's last
                    // segment as File, as ReceiverTests checks.
                    arguments = new object[] { new SPItemEventProperties { EventType = type, ReceiverData = receiver.Data,
                        WebUrl = siteUrl, ListTitle = listTitle, ListItemId = item.ID, ListItem = item, AfterUrl = listTitle + "/First item.txt" } };
                    break;
                case SPListEventReceiver _:
                    arguments = new object[] { new SPListEventProperties { EventType = type, ReceiverData = receiver.Data,
                        WebUrl = siteUrl, ListTitle = listTitle, FieldName = "Status", FieldXml = "<Field Name=\"Status\" Type=\"Text\" />" } };
                    break;
                case SPWorkflowEventReceiver _:
                    arguments = new object[] { new SPWorkflowEventProperties { EventType = type, ReceiverData = receiver.Data,
                        WebUrl = siteUrl, ListId = list.ID, ItemId = item.ID, AssociationId = Guid.NewGuid(), AssociationName = "Approval", InstanceId = Guid.NewGuid() } };
                    break;
                case SPSecurityEventReceiver _:
                    // PrincipalId is set to the group's id, which the security receiver looks up
                    // by id to send the group's name.
                    arguments = new object[] { new SPSecurityEventProperties { EventType = type, ReceiverData = receiver.Data,
                        WebFullUrl = siteUrl, GroupId = group.ID, GroupName = group.Name, GroupUserId = user.ID, PrincipalId = group.ID, RoleDefinitionId = role.ID, RoleDefinitionPermissions = 0x1F } };
                    break;
                default:
                    arguments = new object[] { list, new SPEmailMessage(), receiver.Data };
                    break;
            }
            // The method is looked up by the event's name on the runtime type. Each stored event
            // name must therefore name one of the base class's public methods, and GetMethod then
            // returns the receiver's override.
            instance.GetType().GetMethod(receiver.Event).Invoke(instance, arguments);
            Console.WriteLine($"raised {receiver.Event}");
        }

        // 5. The automation server removes its receivers.
        client.DeleteEventListeners(name, siteUrl, ScopeType.List, listTitle);
        // List and web receivers are deleted with separate calls, each with its own scope. Leaving
        // the event names out removes every receiver of this name in that scope, so the count
        // printed next is 0 when both calls succeeded.
        client.DeleteEventListeners(name, siteUrl, ScopeType.Web, null);
        Console.WriteLine($"receivers named {name} left: {client.GetEventListeners(name, siteUrl, ScopeType.Web | ScopeType.List).Count}");
        return 0;
    }
}
