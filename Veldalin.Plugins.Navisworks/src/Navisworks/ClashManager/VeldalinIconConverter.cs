/*
 * WPF multi-value converter that shows a marker icon for clash rows whose issue appears in
 * LinkedClashes. Given exactly one bound value that is a clash issue view model, it looks for an
 * entry whose NavisGUID equals the issue's API item Guid as a string. On a match it returns a
 * frozen BitmapImage loaded from a pack URI in this assembly; every other case returns
 * Binding.DoNothing, so no value is transferred to the target.
 */
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        class VeldalinIconConverter : IMultiValueConverter
        {
                /// <summary>
                /// Must be assigned before bindings evaluate; while it is null, every conversion
                /// returns DoNothing.
                /// </summary>
                public ObservableCollection<LinkedClash> LinkedClashes { get; set; }

                #region IMultiValueConverter Members
                object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
                {
                        if (values.Length != 1)
                        {
                                return Binding.DoNothing;
                        }

                        var item = values[0];

                        if (!(item is Autodesk.Navisworks.Clash.ClashIssueVM clashIssueVm))
                        {
                                return Binding.DoNothing;
                        }

                        if (clashIssueVm == null)
                        {
                                return Binding.DoNothing;
                        }
                        if (LinkedClashes == null)
                        {
                                return Binding.DoNothing;
                        }

                        // Matching is exact string equality against Guid.ToString(), which is
                        // lowercase with hyphens, so NavisGUID must be stored in that form.
                        if (LinkedClashes.FirstOrDefault(x => x.NavisGUID == clashIssueVm.ApiItem.Guid.ToString()) != null)
                        {
                                var imageUri = new Uri("pack://application:,,,/Veldalin.Plugins.Navisworks;component/ClashManager/Images/clash/clash_veldalin_only.png");
                                var bi = new BitmapImage();
                                bi.BeginInit();
                                bi.UriSource = imageUri;
                                bi.EndInit();
                                // Freezing makes the image read-only so WPF can use it across
                                // threads; a new image is built for each matching row.
                                bi.Freeze();
                                return bi;
                        }


                        return Binding.DoNothing;
                }

                /// <summary>
                /// Only one-way use is supported; converting back throws.
                /// </summary>
                object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
                {
                        throw new NotImplementedException();
                }
                #endregion
        }

}
