/*
 * Hooks a Navisworks event-watcher plugin into startup, document switches and shutdown, and shows
 * or hides the clash manager ribbon tab by the user's project permissions. OnLoaded only
 * subscribes to events. The first Idle on which the ribbon and application menu exist initializes
 * UIManager, registers this object for messenger messages and initializes feature flags. Document
 * and authentication messages resolve the linked Veldalin model into PluginHost's model context,
 * and model-context messages re-check the coordination_issues permission. OnUnloading undoes these
 * subscriptions and registrations.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Navisworks.ClashManager.AutoPropagate;
using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using System;
using System.Linq;

using static Autodesk.Windows.ComponentManager;

namespace Veldalin.Plugins.Navisworks
{
    [Plugin("Veldalin.Plugins.Navisworks.VeldalinEventWatcher", "PRCR")]
    public class App :
        EventWatcherPlugin,
        IRecipient<DocumentsChangedMessage>,
        IRecipient<ModelContextChangedMessage>,
        IRecipient<AuthenticationChangedMessage>
    {
        public App()
        {
            // Paired with AssemblyLoader.Unregister as the last step of OnUnloading, so the two
            // calls bracket the plugin's lifetime.
            AssemblyLoader.Register();
        }

        public override void OnLoaded()
        {
            Application.Idle += HandleApplicationIdle;
            Application.MainDocumentChanged += HandleMainDocumentChanged;
            Application.MainDocumentChanging += HandleMainDocumentChanging;
        }

        /// <summary>
        /// Messages are unregistered before UIManager is torn down, so no handler reaches an
        /// uninitialized UI. Any exception is logged rather than passed to Navisworks. Removing the
        /// Idle handler again after it has already removed itself does nothing.
        /// </summary>
        public override void OnUnloading()
        {
            try
            {
                Application.Idle -= HandleApplicationIdle;
                Application.MainDocumentChanged -= HandleMainDocumentChanged;
                Application.MainDocumentChanging -= HandleMainDocumentChanging;

                PluginHost.Messenger.UnregisterAll(this);
                UIManager.Uninitialize();

                AssemblyLoader.Unregister();
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// A change in open documents or in sign-in state can change which Veldalin model the main
        /// document links to, so both recompute the model context.
        /// </summary>
        public void Receive(DocumentsChangedMessage message)
        {
            UpdateModelContext();
        }

        public void Receive(ModelContextChangedMessage message)
        {
            ShowHideClashManagerFeatures();
        }

        public void Receive(AuthenticationChangedMessage message)
        {
            UpdateModelContext();
        }

        private void SetClashManagerTabVisibility(bool isVisible)
        {
            // The change goes through UIManager's dispatcher because callers continue after an
            // await and may not be on the UI thread.
            UIManager.Dispatcher.SafeInvoke(() =>
            {
                // Until Navisworks builds the ribbon the request is dropped, not queued.
                if (Ribbon == null)
                {
                    return;
                }

                // If no tab has this id, nothing changes.
                Autodesk.Windows.RibbonTab clashManagerTab = Ribbon.FindTab("Veldalin.Plugins.Navisworks.Clash.Tab");

                if (clashManagerTab != null)
                {
                    clashManagerTab.IsVisible = isVisible;
                    clashManagerTab.IsEnabled = isVisible;
                }
            });
        }

        private void HideClashManagerTab()
        {
            SetClashManagerTabVisibility(false);
        }

        private void ShowClashManagerTab()
        {
            SetClashManagerTabVisibility(true);
        }

        /// <summary>
        /// The tab is shown only when a company and project are set, the manifest lists a
        /// coordination_issues tool, and the user's level there is exactly Admin or Standard. Every
        /// other outcome hides it, including a thrown API error.
        /// </summary>
        private async void ShowHideClashManagerFeatures()
        {
            try
            {
                if (PluginHost.CurrentModelCompany == 0 || PluginHost.CurrentModelProject == 0)
                {
                    HideClashManagerTab();
                    return;
                }

                Api.Models.PermissionManifest permissions = await PluginHost.Api.GetProjectPermissions(PluginHost.CurrentModelCompany, PluginHost.CurrentModelProject);
                // A null manifest gives null here through ?. and hides the tab.
                Api.Models.ToolPermission coordinationIssuesPermission = permissions?.Tools.FirstOrDefault(x => x.Name == "coordination_issues");

                if (coordinationIssuesPermission == null)
                {
                    HideClashManagerTab();
                    PluginHost.Log.Info("No coordination issues permission found for current project.");
                    return;
                }

                bool canSeeCoordinationIssues = coordinationIssuesPermission.UserAccessLevel.Name == "Admin" || coordinationIssuesPermission.UserAccessLevel.Name == "Standard";

                if (canSeeCoordinationIssues)
                {
                    ShowClashManagerTab();
                }
                else
                {
                    HideClashManagerTab();
                    PluginHost.Log.Info("User does not have access to the Clash Manager tab.");
                }
            }
            catch (Exception exception)
            {
                PluginHost.Log.Error(exception);
                HideClashManagerTab();
            }
        }

        private async void HandleApplicationIdle(object sender, EventArgs e)
        {
            // Idle fires repeatedly. Until both the menu and the ribbon exist the handler returns
            // while still subscribed, so setup runs on the first idle after the UI is built.
            if (ApplicationMenu == null || Ribbon == null)
            {
                return;
            }

            // Run only once
            Application.Idle -= HandleApplicationIdle;

            try
            {
                UIManager.Initialize();

                // Register all messages in this class that have a registered Receiver method/property
                PluginHost.Messenger.RegisterAll(this);

                // Should occur after registration so that the retrieve gets captured
                await PluginHost.FeatureFlags.Initialize();
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        private void HandleMainDocumentChanged(object sender, EventArgs e)
        {
            if (Application.MainDocument != null)
            {
                PluginHost.Document?.SetDocument(Application.MainDocument);
                // Clash edits propagate from the start, on this main document.
                ((PropagateClashChanges)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.AutoPropagateClashChanges", "DORDENO")).StartMonitor();
            }
        }

        private void HandleMainDocumentChanging(object sender, EventArgs e)
        {
            if (Application.MainDocument != null)
            {
                // Detaches the outgoing document before the switch, so PluginHost.Document does
                // not point at it during the change. The Changed handler attaches the new one.
                PluginHost.Document?.SetDocument(null);
            }
        }

        /// <summary>
        /// Every failure path clears the context: no main document, no linked model, or an
        /// exception.
        /// </summary>
        public async void UpdateModelContext()
        {
            try
            {
                if (Application.MainDocument == null)
                {
                    PluginHost.ClearModelContext();
                    return;
                }

                BimDocument document = Application.MainDocument.ToBimDocument();

                VeldalinBIMFilesResponse linkedModel;
                // With CompanyId 0 the lookup takes no arguments; otherwise the document's source
                // GUID and file name identify the linked model.
                if (document.CompanyId == 0)
                {
                    linkedModel = await VeldalinUtils.Instance.GetLinkedVeldalinModelAsync();
                }
                else
                {
                    linkedModel = await VeldalinUtils.Instance.GetLinkedVeldalinModelAsync(document.SourceGuid, document.FileName);
                }

                if (linkedModel == null)
                {
                    PluginHost.ClearModelContext();
                    return;
                }

                PluginHost.SetModelContext(linkedModel.company_id, linkedModel.project_id, linkedModel.id);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
                PluginHost.ClearModelContext();
            }
        }
    }
}
