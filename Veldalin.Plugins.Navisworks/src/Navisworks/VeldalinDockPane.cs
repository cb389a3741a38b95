/*
 * Generic base for Navisworks dock panes whose content is a WPF panel of type T hosted in a
 * WinForms ElementHost. CreateControlPane builds the panel, wraps it in a host, creates the host
 * control and then initializes the panel's web view. DestroyControlPane disposes both the panel
 * and the host. Every visibility change sends a PanelVisibilityChangedMessage with the subclass's
 * PanelType through PluginHost.Messenger, which the ribbon toggle buttons receive.
 */
using Autodesk.Navisworks.Api.Plugins;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows;
using System.Windows.Forms.Integration;

namespace Veldalin.Plugins.Navisworks
{
    /// <summary>
    /// Base for dock panes that host a WPF VeldalinPanel inside WinForms. The panel is built with
    /// the parameterless constructor.
    /// </summary>
    public abstract class VeldalinDockPane<T> : DockPanePlugin where T : VeldalinPanel, new()
    {
        /// <summary>
        /// Kept so that DestroyControlPane can dispose the panel. It stays null until a pane is
        /// created or when creation fails before assignment.
        /// </summary>
        private T? m_panel;

        protected abstract PanelType PanelType { get; }

        public override System.Windows.Forms.Control? CreateControlPane()
        {
            try
            {
                m_panel = CreatePanel();
                var host = new ElementHost()
                {
                    Child = m_panel,
                    Dock = System.Windows.Forms.DockStyle.Fill
                };
                // The host control is created before InitializeWebView runs, so the web view is
                // set up on a panel that is already inside a created host.
                host.CreateControl();

                m_panel.InitializeWebView();

                return host;
            }
            catch (Exception e)
            {
                // Any failure is logged and null is returned instead of a control, so the
                // exception does not propagate to Navisworks.
                PluginHost.Log.Error(e);
            }

            return null;
        }

        public override void DestroyControlPane(System.Windows.Forms.Control? pane)
        {
            ((VeldalinPanel?)m_panel)?.Dispose();
            pane?.Dispose();
        }

        public override void OnVisibleChanged()
        {
            // Sent on every visibility change without a visible flag. Receivers re-query UIManager
            // for the actual state.
            PluginHost.Messenger.Send(new PanelVisibilityChangedMessage
            {
                PanelType = PanelType
            });
        }

        private static T CreatePanel()
        {
            return new T();
        }
    }
}
