/*
 * Holds the area and level state shared by the area tools as one lazily created instance. Areas
 * are loaded from AreaDb, with a one-time copy from the older NavisworksDb table when AreaDb is
 * empty, and kept in AreaRectList as id/AreaRect pairs. Level names and elevations are read live
 * from the document's active grid system, and the current level decides which areas
 * FilterAreaRectListByCurrentLevel returns for picking. GetIntersectArea and
 * GetAllIntersectionAreas test a world point against each area's world outline in XY and its
 * elevation band in Z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Veldalin.Plugins.Navisworks.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.Database;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public class AreasInfo
    {
        /// <summary>
        /// The instance is created on first access to Instance. Its constructor loads data at once,
        /// reading the active document's grids and file name.
        /// </summary>
        private static AreasInfo _areasInfoInstance;
        
        /// <summary>
        /// Reads all areas from AreaDb. Only when it holds none are areas fetched from the older
        /// Areas table using the document's file name. If any are found, they are written to AreaDb
        /// and that table's rows are cleared, so the copy happens once. AreaDb is read again in
        /// either case, so an empty store still yields an empty list.
        /// </summary>
        public List<KeyValuePair<int, AreaRect>> GetAreaRectLists()
        {
            var fileName = System.IO.Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName);
            
            var tableName = "Areas";
            
            var areas = new List<AreaRect>();
            
            var areaDb = new AreaDb();
            var storedAreas = areaDb.ReadAll(false);

            if (storedAreas.Length == 0)
            {
                // migrate areas from the older storage
                NavisworksDb navisworksDb = new NavisworksDb();
                navisworksDb.FetchAreaData(tableName, fileName, ref areas); // fetch to areas

                if (areas.Count > 0)
                {
                    areaDb.ReplaceAll(areas.ToArray());
                    navisworksDb.ClearTableRows(tableName);
                }

                storedAreas = areaDb.ReadAll(false);
            }

            return storedAreas.ToList();
        }

        public string CurrentLevel { get; set; } = "";

        private AreasInfo()
        {
            FetchData();
        }

        /// <summary>
        /// Order matters here. CurrentLevel is reset to the first grid level before
        /// UpdateLevellElevation looks that name up, and the area list is reloaded last. With no
        /// grid levels, CurrentLevel keeps its previous value.
        /// </summary>
        public void FetchData()
        {
            // set default level
            if (Levels.Count > 0)
            {
                CurrentLevel = Levels[0];
            }
            
            UpdateLevellElevation();
            
            AreaRectList = GetAreaRectLists();
        }

        /// <summary>
        /// Each pair holds an area's id and its data. AddAreaRect and RemoveAreaRect change only
        /// this in-memory list.
        /// </summary>
        public List<KeyValuePair<int, AreaRect>> AreaRectList { get; set; }

        public void AddAreaRect(KeyValuePair<int, AreaRect> areaRect)
        {
            AreaRectList.Add(areaRect);
        }

        public void RemoveAreaRect(KeyValuePair<int, AreaRect> areaRect)
        {
            AreaRectList.Remove(areaRect);
        }

        public static AreasInfo Instance
        {
            get
            {
                if (_areasInfoInstance == null)
                {
                    _areasInfoInstance = new AreasInfo();
                }
                
                return _areasInfoInstance;
            }
        }
        
        /// <summary>
        /// The list is rebuilt from the active grid system on every access, so it is empty when no
        /// system is active.
        /// </summary>
        public List<string> Levels
        {
            get { return GetActiveGridLevels(); }
        }

        public double CurrentLevelElevation { get; set; }

        public double TopLevelElevation { get; set; }

        public List<string> GetActiveGridLevels()
        {
            var levels = new List<string>(); // Create a list to store levels

            var gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;

            if (gridSystem != null)
            {
                foreach (GridLevel level in gridSystem.Levels)
                {
                    levels.Add(level.DisplayName); // Add each level name to the list
                }
            }

            return levels; // Return the list of levels
        }

        /// <summary>
        /// Keeps areas drawn in the active grid system whose range covers the current level, by
        /// grid index, from LevelFrom inclusive to LevelTo exclusive. For levels [L1, L2, L3], an
        /// area from L1 to L3 is kept while L1 or L2 is current, but not while L3 is. The result is
        /// empty when no grid is active or CurrentLevel is not among its levels.
        /// </summary>
        public List<KeyValuePair<int, AreaRect>> FilterAreaRectListByCurrentLevel()
        {
            var rectList = new List<KeyValuePair<int, AreaRect>>();
            
            var gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;
            
            if (gridSystem == null)
            {
                return rectList;
            }

            foreach (var rect in AreaRectList)
            {
                var currentIndex = Levels.IndexOf(CurrentLevel);
                var levelFromIndex = Levels.IndexOf(rect.Value.LevelFrom);
                var levelToIndex = Levels.IndexOf(rect.Value.LevelTo);

                // An unmatched LevelTo becomes Count + 1, which is above every index. An unmatched
                // LevelFrom is -1, so it passes any current level.
                if (levelToIndex == -1)
                {
                    levelToIndex = Levels.Count + 1; // Set to last level if -1
                }

                if (currentIndex != -1 && currentIndex >= levelFromIndex && currentIndex < levelToIndex && rect.Value.GridSystem == gridSystem.DisplayName)
                {
                    rectList.Add(rect);
                }
            }
            
            return rectList;
        }

        /// <summary>
        /// Sets CurrentLevelElevation from the level named CurrentLevel and TopLevelElevation from
        /// the grid's last level. Both stay unchanged if the name is empty, no grid is active or no
        /// level matches.
        /// </summary>
        public void UpdateLevellElevation()
        {
            if (CurrentLevel == "")
            {
                return;
            }
            
            var gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;

            if (gridSystem == null)
            {
                return;
            }
            
            var levels = gridSystem.Levels;

            for (var i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                if (level.DisplayName == CurrentLevel)
                {
                    CurrentLevelElevation = level.Elevation;

                    TopLevelElevation = levels[levels.Count - 1].Elevation;
                    return;
                }
            }
        }
        
        /// <summary>
        /// Returns the first area in list order whose elevation band strictly contains the point's
        /// Z and whose world outline contains its XY. When no area matches, a new empty AreaRect is
        /// returned rather than null.
        /// </summary>
        public AreaRect GetIntersectArea(Point3D bbCenter3D)
        {
            AreaRect intersectedArea = new AreaRect();

            System.Drawing.PointF point = new System.Drawing.PointF((float)bbCenter3D.X, (float)bbCenter3D.Y); // Point to check
            
            foreach (var rect in AreaRectList)
            { 
                if (bbCenter3D.Z > rect.Value.LevelFromElevation && bbCenter3D.Z < rect.Value.LevelToElevation && PolygonUtils.IsInConvexPolygon(ConvertSimplePointsToPointF(rect.Value.World3DPointList).ToArray(), point))
                {
                    // found intersection
                    return rect.Value;
                }
            }
            
            return intersectedArea;
        }

        /// <summary>
        /// Drops Z and narrows X and Y to float for the 2D polygon tests.
        /// </summary>
        private List<System.Drawing.PointF> ConvertSimplePointsToPointF(List<SimplePoint3D> points)
        {
            List<System.Drawing.PointF> pointFs = new List<System.Drawing.PointF>();
            
            for (var j = 0; j < points.Count; j++)
            {
                pointFs.Add(new System.Drawing.PointF((float)points[j].X, (float)points[j].Y));
            }

            return pointFs;
        }

        /// <summary>
        /// Applies the same test as GetIntersectArea but collects every match, optionally limited
        /// to ids in limitToIds. The matches are sorted by outline area in ascending order, so the
        /// smallest enclosing area comes first. OrderBy is stable, so areas of equal size keep list
        /// order.
        /// </summary>
        public List<AreaRect> GetAllIntersectionAreas(Point3D bbCenter3D, int[] limitToIds = null)
        {
            var intersectedAreas = new List<AreaRect>();

            var point = new System.Drawing.PointF((float)bbCenter3D.X, (float)bbCenter3D.Y); // Point to check
            
            
            foreach (var rect in AreaRectList)
            {
                if (limitToIds != null && !limitToIds.Contains(rect.Key)) {
                    continue;
                }
                
                if (bbCenter3D.Z > rect.Value.LevelFromElevation && 
                    bbCenter3D.Z < rect.Value.LevelToElevation &&
                    PolygonUtils.IsInConvexPolygon(
                        ConvertSimplePointsToPointF(rect.Value.World3DPointList).ToArray(), point))
                {
                    // found intersection
                    intersectedAreas.Add(rect.Value);
                }
            }
            
            // order by area size and convert to list
            return intersectedAreas
                .Select(polygon => new { Polygon = polygon, 
                    Area = PolygonUtils.CalculatePolygonArea(ConvertSimplePointsToPointF(polygon.World3DPointList).ToArray()) })
                .OrderBy(item => item.Area)
                .Select(item => item.Polygon)
                .ToList();
        }

        /// <summary>
        /// Works on a fresh read from storage rather than AreaRectList, running
        /// AreaViewModel.UpdateAreaData for each stored area.
        /// </summary>
        internal void FixHighestLowestBounds()
        {
            var areas = GetAreaRectLists();
            
            foreach (var area in areas)
            {
                var areaViewModel = new AreaViewModel(area);
                
                areaViewModel.UpdateAreaData();
            }
        }
    }
}
