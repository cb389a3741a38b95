// Stand-in for Autodesk.Navisworks.Api.Clash (Navisworks ships it; not served): clash tests, results and groups with
// the document's edit calls, only the members the plug-in calls. Every edit raises TestsData.Changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Navisworks.Api
{
    public class Assignee
    {
        public Assignee(string displayName) => DisplayName = displayName ?? string.Empty;

        public string DisplayName { get; }

        public override string ToString() => DisplayName;

        // Assignees are equal by name, and read as their name where a string is expected.
        public override bool Equals(object obj) => obj is Assignee other && other.DisplayName == DisplayName;
        public override int GetHashCode() => DisplayName.GetHashCode();
        public static bool operator ==(Assignee a, Assignee b) => a?.DisplayName == b?.DisplayName;
        public static bool operator !=(Assignee a, Assignee b) => !(a == b);
        public static implicit operator string(Assignee assignee) => assignee?.DisplayName;
    }
}

namespace Autodesk.Navisworks.Api.Clash
{
    public enum ClashResultStatus
    {
        New,
        Active,
        Reviewed,
        Approved,
        Resolved,
    }

    public interface IClashResult
    {
        string DisplayName { get; }
        ClashResultStatus Status { get; }
        Assignee AssignedTo { get; }
        Point3D Center { get; }
        bool HasSavedViewpoint { get; }
        Guid Guid { get; }
        BoundingBox3D BoundingBox { get; }
    }

    public class ClashSelection
    {
        public ModelItemCollection Selection { get; set; } = new ModelItemCollection();
        public bool SelfIntersect { get; set; }
        public bool PrimitiveTypes { get; set; }
    }

    public class ClashResult : SavedItem, IClashResult
    {
        public ModelItem Item1 { get; set; }
        public ModelItem Item2 { get; set; }
        public Point3D Center { get; set; } = new Point3D();
        public double Distance { get; set; }
        public ClashResultStatus Status { get; set; } = ClashResultStatus.New;
        public Assignee AssignedTo { get; set; } = new Assignee(string.Empty);
        public DateTime? CreatedTime { get; set; } = DateTime.Now;
        public bool HasSavedViewpoint => StoredViewpoint != null;

        public BoundingBox3D BoundingBox
        {
            get
            {
                var box = new BoundingBox3D().Extend(Center);
                if (Item1 != null) box = box.Extend(Item1.BoundingBox());
                if (Item2 != null) box = box.Extend(Item2.BoundingBox());
                return box;
            }
        }
    }

    public class ClashResultGroup : GroupItem, IClashResult
    {
        public ClashResultStatus Status { get; set; } = ClashResultStatus.New;
        public Assignee AssignedTo { get; set; } = new Assignee(string.Empty);
        public bool HasSavedViewpoint => StoredViewpoint != null;
        public Point3D Center => BoundingBox.IsEmpty ? new Point3D() : BoundingBox.Center;

        public BoundingBox3D BoundingBox => Children.OfType<IClashResult>().Aggregate(new BoundingBox3D(), (box, r) => box.Extend(r.BoundingBox));
    }

    public class ClashTest : GroupItem
    {
        public ClashSelection SelectionA { get; set; } = new ClashSelection();
        public ClashSelection SelectionB { get; set; } = new ClashSelection();
        public bool MergeComposites { get; set; }
        public double Tolerance { get; set; }
        public DateTime? LastRun { get; set; }

        internal override void CopyParts(SavedItem source, bool withChildren, bool keepGuids)
        {
            base.CopyParts(source, withChildren, keepGuids);
            var s = (ClashTest)source;
            SelectionA = new ClashSelection { Selection = new ModelItemCollection(s.SelectionA.Selection), SelfIntersect = s.SelectionA.SelfIntersect };
            SelectionB = new ClashSelection { Selection = new ModelItemCollection(s.SelectionB.Selection), SelfIntersect = s.SelectionB.SelfIntersect };
        }
    }

    public class DocumentClash
    {
        internal DocumentClash(Document document) => TestsData = new DocumentClashTests(document);

        public DocumentClashTests TestsData { get; }
    }

    public static class DocumentExtensions
    {
        public static DocumentClash GetClash(this Document document) => document.Clash;
    }

    public class DocumentClashTests
    {
        private readonly Document _document;
        private readonly GroupItem _root = new FolderItem("Tests");

        internal DocumentClashTests(Document document) => _document = document;

        public SavedItemCollection Tests => _root.Children;

        public event EventHandler<SavedItemChangedEventArgs> Changed;

        public void TestsAddCopy(ClashTest test) => TestsAddCopy(_root, test);

        public void TestsAddCopy(GroupItem parent, SavedItem item)
        {
            var copy = item.CreateCopy();
            (parent ?? _root).Children.Add(copy);
            Raise(SavedItemChangedAction.Appended, null, copy);
        }

        public void TestsRemove(SavedItem item)
        {
            var parent = item.Parent ?? _root;
            if (parent.Children.Remove(item))
                Raise(SavedItemChangedAction.Removed, item, null);
        }

        public void TestsReplaceWithCopy(int index, SavedItem item) => TestsReplaceWithCopy(_root, index, item);

        public void TestsReplaceWithCopy(GroupItem parent, int index, SavedItem item)
        {
            parent ??= _root;
            var old = parent.Children[index];
            var copy = item.CreateCopy();
            parent.Children[index] = copy;
            Raise(SavedItemChangedAction.Modified, old, copy);
        }

        public void TestsEditDisplayName(SavedItem item, string displayName)
        {
            item.DisplayName = displayName;
            RaiseEdited(item);
        }

        public void TestsEditDisplayName(IClashResult result, string displayName) => TestsEditDisplayName((SavedItem)result, displayName);

        public void TestsEditDisplayName(ClashResult result, string displayName) => TestsEditDisplayName((SavedItem)result, displayName);

        public void TestsEditResultStatus(IClashResult result, ClashResultStatus status)
        {
            switch (result)
            {
                case ClashResult r: r.Status = status; break;
                case ClashResultGroup g: g.Status = status; break;
            }
            RaiseEdited((SavedItem)result);
        }

        /// <summary>Sets the status and records <paramref name="assignee"/> as the one who changed it.</summary>
        public void TestsEditResultStatus(IClashResult result, ClashResultStatus status, string assignee) => TestsEditResultStatus(result, status);

        public void TestsEditResultAssignedTo(IClashResult result, string assignedTo)
        {
            switch (result)
            {
                case ClashResult r: r.AssignedTo = new Assignee(assignedTo); break;
                case ClashResultGroup g: g.AssignedTo = new Assignee(assignedTo); break;
            }
            RaiseEdited((SavedItem)result);
        }

        public void TestsEditResultAssignedTo(IClashResult result, Assignee assignee) => TestsEditResultAssignedTo(result, assignee?.DisplayName);

        public void TestsEditResultComments(IClashResult result, CommentCollection comments)
        {
            var item = (SavedItem)result;
            item.Comments = new CommentCollection(comments);
            RaiseEdited(item);
        }

        public void TestsMove(GroupItem oldParent, int oldIndex, GroupItem newParent, int newIndex)
        {
            oldParent ??= _root;
            newParent ??= _root;
            var item = oldParent.Children[oldIndex];
            oldParent.Children.RemoveAt(oldIndex);
            newParent.Children.Insert(Math.Min(newIndex, newParent.Children.Count), item);
            Raise(SavedItemChangedAction.Moved, item, item);
        }

        /// <summary>A reference that finds the item again by its Guid.</summary>
        public SavedItemReference CreateReference(SavedItem item) => new SavedItemReference(item.Guid.ToString());

        public SavedItem ResolveReference(SavedItemReference reference) =>
            Flatten(_root).FirstOrDefault(x => x.Guid.ToString() == reference?.SavedItemId);

        internal IEnumerable<SavedItem> AllItems => Flatten(_root);

        internal void Clear() => _root.Children.Clear();

        private static IEnumerable<SavedItem> Flatten(GroupItem group) =>
            group.Children.SelectMany(c => c is GroupItem g ? new[] { c }.Concat(Flatten(g)) : new[] { c });

        /// <summary>An edited result is reported as appended (Navisworks replaces it); an edited test as modified.</summary>
        private void RaiseEdited(SavedItem item) =>
            Raise(item is ClashResult ? SavedItemChangedAction.Appended : SavedItemChangedAction.Modified, item, item);

        private void Raise(SavedItemChangedAction action, SavedItem oldItem, SavedItem newItem) =>
            Changed?.Invoke(this, new SavedItemChangedEventArgs(action, oldItem, newItem));
    }
}
