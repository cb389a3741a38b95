/*
 * Models a named area as 2D outline points, matching 3D world points, a selection flag, a pair of
 * level names with elevations, and a grid system name. Every property setter routes through
 * SetProperty, which stores the value and raises PropertyChanged only when it differs from the
 * current one. SimplePoint3D is a plain X/Y/Z holder with no change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public class AreaRect : INotifyPropertyChanged
    {
        /// <summary>
        /// Lists compare by reference here, so adding to or removing from the current list raises
        /// no event; only assigning a different list instance notifies.
        /// </summary>
        public List<Point2D> PointList
        {
            get => pointList;
            set => SetProperty(ref pointList, value);
        }

        public List<SimplePoint3D> World3DPointList
        {
            get => world3DPointList;
            set => SetProperty(ref world3DPointList, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
               
        private bool isSelected;

        public string LevelFrom
        {
            get => levelFrom;
            set => SetProperty(ref levelFrom, value);
        }

        /// <summary>
        /// Elevations start at 0 until set.
        /// </summary>
        public double LevelFromElevation
        {
            get => levelFromElevation;
            set => SetProperty(ref levelFromElevation, value);
        }

        public string LevelTo
        {
            get => levelTo;
            set => SetProperty(ref levelTo, value);
        }

        public double LevelToElevation
        {
            get => levelToElevation;
            set => SetProperty(ref levelToElevation, value);
        }
        private double levelFromElevation;
        private double levelToElevation;

        public string GridSystem
        {
            get => activeGridSystem;
            set => SetProperty(ref activeGridSystem, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with object.Equals, and the compiler fills propertyName with the calling
        /// property's name. For example, setting Name to " " on a new instance returns false and
        /// raises nothing, because the stored default is already " ".
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }

        private List<Point2D> pointList = new List<Point2D>();
        private List<SimplePoint3D> world3DPointList = new List<SimplePoint3D>();
        private string name = " ";
        private string levelFrom = "";
        private string levelTo = "";
        private string activeGridSystem = "";
    }

    /// <summary>
    /// Custom type to store 3D points.  Wanted this to be entirely independent from the rest of the Navisworks SDK
    /// </summary>
    public class SimplePoint3D
    {
        /// <summary>
        /// Changing X, Y or Z on a point inside World3DPointList raises no PropertyChanged on the
        /// owning AreaRect.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public SimplePoint3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }



}
