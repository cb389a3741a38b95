/*
 * Opens the Veldalin open page, preset to the company, folder and project of
 * PluginHost.RecentProject, and returns an already completed task.
 */
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class OpenButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var page = new OpenPage
            {
                CompanyId = PluginHost.RecentProject.CompanyId,
                FolderId = PluginHost.RecentProject.ParentId,
                ProjectId = PluginHost.RecentProject.ProjectId
            };
            UIManager.ShowDialog(page);
            return Task.CompletedTask;
        }
    }
}
