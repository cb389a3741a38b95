/*
 * Drives the host's Clash Detective window from plugin code, mostly through reflection on its
 * non-public members and through the ClashDockPane.Resolve service lookup. ActivateClash chains
 * the steps. It opens the Clash Detective pane and switches its window to the Results tab.
 * ShowClash then resolves the GUID to a clash result, walks up to its owning clash test and makes
 * that test current in the UI. It clears the current issue, selects the clash, and either loads
 * the clash's saved viewpoint or focuses on it. The region helpers read the window view model's
 * private region manager and search its regions for the first view of a requested type. Failures
 * come back as false or null rather than as exceptions in most methods.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Clash;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    internal class ClashDetective
    {
        /// <summary>
        ///     Activates the Clash Detective tab in the HOST Ribbon.
        ///     This must be run when Clash Detective is not active, otherwise it may cause a crash.
        /// </summary>
        public static bool ActivateClashDetective()
        {
            try
            {
                // Activate is a non-public static method of ClashDockPane, so it can only be
                // reached by reflection. If no such method is found, GetMethod returns null,
                // Invoke throws, and the catch turns that into false.
                var flags = BindingFlags.NonPublic | BindingFlags.Static;
                var method = typeof(ClashDockPane).GetMethod("Activate", flags);
                method.Invoke(null, null);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Activates the Results tab in the Clash Window.
        /// </summary>
        public static bool ActivateResultsTab()
        {
            try
            {
                var clashWindow = ClashDockPane.Resolve<ClashWindowVM>();
                var bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance;
                var method = typeof(ClashWindowVM).GetMethod("SetActiveTab", bindingFlags);

                // The Type array is passed as Invoke's argument array, so SetActiveTab receives
                // the ResultsTab type as its single argument. Any exception from resolving the
                // view model or from the reflected call becomes false.
                method.Invoke(clashWindow, new Type[] { typeof(ResultsTab) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stops at the first failed step, so a clash is shown only after both the pane and the
        /// Results tab were activated.
        /// </summary>
        public static bool ActivateClash(Guid guid)
        {
            // Activate Clash Detective and go to results tab
            var cdSuccess = ActivateClashDetective();
            if (cdSuccess == false)
                return false;

            var resultsTabSuccess = ActivateResultsTab();
            if (resultsTabSuccess == false)
                return false;

            return ShowClash(guid);
        }

        /// <summary>
        /// Makes the clash current in the active Clash Detective and shows it, from its saved viewpoint when it has one.
        /// </summary>
        public static bool ShowClash(Guid guid)
        {
            try
            {
                var tests = ClashDockPane.Resolve<TestsVM>();
                // ResolveGuid may yield an item that is not a clash result. The as-cast then gives
                // null and the method falls through to return false.
                var savedItem = tests.Service.ResolveGuid(guid) as IClashResult;

                if (savedItem is not null)
                {
                    // Climbs the item's Parent chain to the owning ClashTest, whose view model is
                    // then made the current test before the clash is selected. A clash with no
                    // ClashTest ancestor yields false.
                    var clashTest = GetClashTestFromClash((Autodesk.Navisworks.Api.SavedItem)savedItem);
                    if (clashTest == null)
                        return false;

                    var clashTestVm = tests.Service.Tests.FindTestVmFromTest(clashTest);
                    var uiService = ClashDockPane.Resolve<UIService>();
                    uiService.CurrentTest = clashTestVm;

                    // Clears whatever issue is current before TrySelectClash sets this clash. The
                    // previously current item it returns is ignored here.
                    DeselectAnySelectedClashes();

                    var selectclashResult = TrySelectClash(savedItem);
                    if (selectclashResult == false)
                        return false;

                    // With a saved viewpoint, the result of loading it is returned. Without one,
                    // the view is focused on the now-current clash and success is reported
                    // regardless.
                    if (savedItem.HasSavedViewpoint)
                    {
                        return tests.Service.LoadCurrentResultView();
                    }
                    else
                    {
                        tests.Service.FocusOnCurrentClash();
                        // Do not raise warning that saved viewpoint is missing - standardize experience instead
                        return true;
                    }
                }
            }
            catch { return false; }
            return false;
        }

        public static Autodesk.Navisworks.Api.SavedItem DeselectAnySelectedClashes()
        {
            // Captures the current issue before clearing it, so the caller gets back the item that
            // was selected.
            var lcClCurrentIssue = LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance());
            SavedItem currentItem = lcClCurrentIssue.GetCurrentIssueAsSavedItem();
            lcClCurrentIssue.ClearCurrentIssue();

            return currentItem;
        }

        public static bool TrySelectClash(Autodesk.Navisworks.Api.Clash.IClashResult clash)
        {
            try
            {
                var lcClCurrentIssue = LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance());
                if (clash is not null)
                {
                    // The clash result is cast to SavedItem. A failed cast or a failing call
                    // throws and is reported as false.
                    lcClCurrentIssue.SetCurrentIssueFromSavedItem((Autodesk.Navisworks.Api.SavedItem)clash, 0, false, true);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Recursive walk up the saved-item tree. For a result nested under a group, each call
        /// moves to the parent until a ClashTest is reached, or returns null at a root.
        /// </summary>
        public static ClashTest GetClashTestFromClash(SavedItem result)
        {
            var clashTest = result as ClashTest;
            if (clashTest == null)
            {
                if (result.Parent != null)
                {
                    return GetClashTestFromClash(result.Parent);
                }
                else
                    return null;
            }
            else
                return clashTest;
        }

        public static ResultsTab GetResultsTabInstance()
        {
            return GetViewFromClashDetectiveRegions<ResultsTab>();
        }

        public static DisplayOptionsVM GetDisplayOptionsVMInstance()
        {
            // Returns the view's DataContext only when it is a DisplayOptionsVM. A missing view or
            // a DataContext of another type gives null.
            var view = GetViewFromClashDetectiveRegions<DisplayOptionsView>();
            if (view != null)
                return view.DataContext as DisplayOptionsVM;
            else return null;
        }

        public static Microsoft.Practices.Prism.Regions.RegionManager GetClashDetectiveRegionManager()
        {
            try
            {
                var clashWindowVm = GetClashWindowVM();
                // m_region_manager is a private instance field of ClashWindowVM. A missing field
                // or a null view model throws inside the try, and the method returns null.
                var field = typeof(ClashWindowVM).GetField("m_region_manager", BindingFlags.NonPublic | BindingFlags.Instance);

                var o = field.GetValue(clashWindowVm) as RegionManager;

                return o is not null ? (Microsoft.Practices.Prism.Regions.RegionManager)o : null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static ClashWindowVM GetClashWindowVM(bool tryToActivateIfFailed = true)
        {
            try
            {
                return ClashDockPane.Resolve<ClashWindowVM>();
            }
            catch (Exception ex)
            {
                // On the first failure, the Clash Detective dock pane is activated through its
                // plugin record and resolution is retried once with tryToActivateIfFailed false. A
                // second failure therefore returns null instead of recursing again.
                if (tryToActivateIfFailed)
                {
                    //Need to activate cause the plugin isn't initialized
                    var pluginRecord = PluginHost.GetPluginRecord(
                        "ClashDockPane.Navisworks", string.Empty) as DockPanePlugin;
                    pluginRecord.ActivatePane();

                    return GetClashWindowVM(false);
                }
                else
                {
                    return null;
                }
            }
        }

        public static T GetViewFromClashDetectiveRegions<T>()
        {
            var rm = GetClashDetectiveRegionManager();
            if (rm is null)
                return default(T);

            // Aggregate walks every region but keeps the first match. Once thing is set, each
            // later region returns it unchanged. Within a region, the loop stops at the first view
            // of type T. With no match anywhere, default(T) is returned.
            var resultsTab = rm.Regions
               .Aggregate(default(T), (thing, x) =>
               {
                   if (thing is not null) return thing;
                   foreach (var item in x.Views)
                   {
                       if (item is T)
                       {
                           var comm = (T)item;
                           thing = comm;
                           break;
                       }
                   }
                   return thing;
               });

            return resultsTab;
        }
    }
}
