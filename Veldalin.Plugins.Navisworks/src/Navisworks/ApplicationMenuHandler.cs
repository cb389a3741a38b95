/*
 * Puts the Veldalin icon on recent-document entries in the Navisworks application menu that point
 * at Veldalin URLs. Register attaches one static handler to that list's CollectionChanged event,
 * and Unregister detaches it. Each Register call adds one more subscription, so calls to the two
 * must be paired.
 */
using Autodesk.Navisworks.Gui.Command;
using Autodesk.Windows;
using Veldalin.Plugins.Resources;
using System;
using System.Collections.Specialized;
using CommunityToolkit.Diagnostics;

namespace Veldalin.Plugins.Navisworks
{
    /// <summary>
    /// "Subscribes" to certain button presses in the Navisworks UI
    /// </summary>
    internal static class ApplicationMenuHandler
    {
        public static void Register()
        {
            ComponentManager.ApplicationMenu.MenuContent.RecentDocuments.CollectionChanged += HandleRecentDocumentsChanged;
        }

        public static void Unregister()
        {
            ComponentManager.ApplicationMenu.MenuContent.RecentDocuments.CollectionChanged -= HandleRecentDocumentsChanged;
        }

        private static void HandleRecentDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes without new items, such as removals and resets, have nothing to decorate and
            // are ignored.
            if (e.NewItems == null) return;

            try
            {
                // The foreach casts each element, so it throws for any item that is not a
                // RibbonItem; the catch logs that, and any reflection failure, without letting it
                // escape the handler.
                foreach (RibbonItem item in e.NewItems)
                {
                    var type = item.GetType();

                    // The MRU document item type is private, so it is matched by its name
                    if (type.FullName == "Autodesk.Navisworks.Gui.Roamer.AIRLook.NWAppMenu+MRUDocumentItem")
                    {
                        if (item.Image == null)
                        {
                            // RealFullName is read by reflection; a missing property or null value
                            // makes the chain yield null, and the entry is skipped.
                            var realFullName = type.GetProperty("RealFullName")?.GetValue(item, null)?.ToString();
                            if (realFullName != null && VeldalinFileUrl.IsVeldalinUrl(realFullName))
                            {
                                item.Image = Icons.GetIcon("Veldalin.ico").ToImageSource();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }
    }
}
