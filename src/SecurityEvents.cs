/*
 * Forwards group, group membership, role definition and role assignment events to the event
 * service. Each override goes through HandleEvent, which disables event firing around Send and
 * logs failures. Send starts from the IDs and names carried on the event. For role assignment and
 * group membership events, it opens the web to look up names. It then copies into EventProperties
 * only the values that are set.
 */
using Microsoft.SharePoint;
using System;
using System.Diagnostics;

namespace AutoMate.Triggers.SPEventListener
{
    public class SecurityEvents: SPSecurityEventReceiver
    {
        public override void GroupAdded(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void GroupUpdated(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void GroupDeleted(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void GroupUserAdded(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void GroupUserDeleted(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void RoleAssignmentAdded(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void RoleAssignmentDeleted(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void RoleDefinitionAdded(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void RoleDefinitionUpdated(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        public override void RoleDefinitionDeleted(SPSecurityEventProperties properties)
        {
            HandleEvent(properties);
        }

        private void HandleEvent(SPSecurityEventProperties properties)
        {
            try
            {
                EventFiringEnabled = false;
                Send(properties);
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
            }
            finally
            {
                EventFiringEnabled = true;
            }
        }

        private void Send(SPSecurityEventProperties properties)
        {
            // These start from the event's own values. The lookups below may replace them, and
            // groupId and userId later decide whether IDs are sent.
            int groupId = properties.GroupId;
            int userId = properties.GroupUserId;
            string userName = properties.GroupUserLoginName;
            string groupName = properties.GroupName;
            string roleDefinitionName = properties.RoleDefinitionName;
            // A role assignment's principal can be either a group or a user, so its identity is
            // resolved from PrincipalId.
            if (properties.EventType == SPEventReceiverType.RoleAssignmentAdded ||
                properties.EventType == SPEventReceiverType.RoleAssignmentDeleted)
            {
                try
                {
                    // The site is opened here without RunWithElevatedPrivileges. A failure opening
                    // it is logged by the outer catch, and the event is still sent with the
                    // original values.
                    using (var site = new SPSite(properties.WebFullUrl))
                    {
                        using (var web = site.OpenWeb())
                        {
                            // A role definition ID of 0 or less skips the lookup. A failed GetById
                            // is logged, and the name from the event is kept.
                            if (properties.RoleDefinitionId > 0)
                            {
                                SPRoleDefinition role = null;
                                try
                                {
                                    role = web.RoleDefinitions.GetById(properties.RoleDefinitionId);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                                }
                                if (role != null)
                                    roleDefinitionName = role.Name;
                            }

                            if (properties.PrincipalId > 0)
                            {
                                SPUser user = null;
                                SPGroup group = null;
                                // Both lookups are tried, and each one that succeeds records
                                // PrincipalId as its ID. When the ID resolves as a group, the
                                // group name wins and the user name is not replaced. A failed
                                // lookup is logged and leaves the earlier value.
                                try
                                {
                                    group = web.SiteGroups.GetByID(properties.PrincipalId);
                                    groupId = properties.PrincipalId;
                                }
                                catch(Exception ex)
                                {
                                    System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                                }
                                try
                                {
                                    user = web.SiteUsers.GetByID(properties.PrincipalId);
                                    userId = properties.PrincipalId;
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                                }
                                // Example: PrincipalId 7 resolving only as a user makes userId 7
                                // and userName that user's Name, while groupId keeps the event's
                                // GroupId.
                                if (group != null)
                                    groupName = group.Name;
                                else if (user != null)
                                    userName = user.Name;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                }
            }

            // For membership events, the group and the user are each looked up by their own IDs.
            // Failed lookups are swallowed without logging, which keeps the event's names.
            if (properties.EventType == SPEventReceiverType.GroupUserAdded ||
                properties.EventType == SPEventReceiverType.GroupUserDeleted)
            {
                try
                {
                    using (var site = new SPSite(properties.WebFullUrl))
                    {
                        using (var web = site.OpenWeb())
                        {
                            try
                            {
                                groupName = web.SiteGroups.GetByID(properties.GroupId).Name;
                            }
                            catch
                            {
                            }
                            try
                            {
                                userName = web.SiteUsers.GetByID(properties.GroupUserId).Name;
                            }
                            catch
                            {
                            }
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry(EventListenerClient.EventSource, ex.ToString());
                }
            }
            // No ListTitle is set, so it stays empty for security events.
            using (var service = InvokeCreateEventService())
            {
                var eventProperties = new EventProperties
                {
                    SiteURL = properties.WebFullUrl,
                    EventName = properties.EventType.ToString(),
                    EventData = properties.ReceiverData,
                };
                // IDs of 0 or less leave GroupId and UserId as empty strings, while the names are
                // assigned whatever they hold.
                if (groupId > 0)
                {
                    eventProperties.GroupId = groupId.ToString();
                }
                eventProperties.GroupName = groupName;
                if (userId > 0)
                {
                    eventProperties.UserId = userId.ToString();
                }
                eventProperties.UserName = userName;
                // Role fields are filled only for a positive role definition ID. Permissions are
                // added only when nonzero; the enum's string form is a comma-separated list of
                // flag names when several are set.
                if (properties.RoleDefinitionId > 0)
                {
                    eventProperties.RoleDefinitionId = properties.RoleDefinitionId.ToString();
                    eventProperties.RoleDefinitionName = roleDefinitionName;
                    if (properties.RoleDefinitionPermissions != 0)
                        eventProperties.RoleDefinitionPermissions = properties.RoleDefinitionPermissions.ToString();
                }


                // Open with the receiver data precedes Send, and the using block disposes the
                // service.
                service.Open(properties.ReceiverData);
                service.Send(eventProperties);
            }
        }

        /// <summary>
        /// A derived class can override this to supply a different ISPEventService.
        /// </summary>
        protected virtual ISPEventService InvokeCreateEventService()
        {
            return new SPEventService();
        }
    }
}
