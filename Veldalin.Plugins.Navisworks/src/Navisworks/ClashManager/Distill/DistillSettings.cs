/*
 * Holds the distill options for a federated model as a list of per-test settings that can be
 * searched by test name. Each ClashTestSettings entry carries a slider value, a set of model
 * names, a counter, and two groups of flags: one named Regroup and one named InsertInto, each with
 * a status name. Only the properties backed by private fields raise PropertyChanged, so UI
 * bindings update when those change. TestName, ModelNamesMostLikelyToMove and MaxNumberUsed are
 * plain auto-properties and raise no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    public class DistillSettings
    {
        public DistillSettings()
        {
            // The list starts empty rather than null, so GetIndexOfTest works on a new instance.
            TestSettings = new List<ClashTestSettings>();
        }

        public string FederatedModelName { get; set; }


        public List<ClashTestSettings> TestSettings { get; set; }

        /// <summary>
        /// FindIndex returns the position of the first entry whose TestName equals testName
        /// exactly, using a case-sensitive ordinal comparison. It returns -1 when there is no
        /// match. If two entries share a name, the later one is never found.
        /// </summary>
        public int GetIndexOfTest( string testName )
        {
            return TestSettings.FindIndex( item => item.TestName == testName );
        }

        public class ClashTestSettings : INotifyPropertyChanged
        {
            private double sliderSetting;
            private bool regroupApproved;
            private bool regroupReviewed;
            private bool regroupNew;
            private bool regroupActive;
            private bool insertIntoNew;
            private bool insertIntoActive;
            private bool insertIntoReviewed;
            private bool insertIntoResolved;
            private bool insertIntoApproved;

            /// <summary>
            /// The chained parameterless constructor sets every default first, and the test name is
            /// then assigned on top of those defaults.
            /// </summary>
            public ClashTestSettings( string testName ) : this()
            {
                TestName = testName;
                ModelNamesMostLikelyToMove = new HashSet<string>();
            }

            /// <summary>
            /// The defaults are a slider of 4.0, all Regroup flags off, InsertInto on for New,
            /// Active and Reviewed, off for Resolved and Approved, and a counter of 0. Setting
            /// these properties here raises PropertyChanged, but no handler can be attached yet, so
            /// nothing is notified.
            /// </summary>
            public ClashTestSettings()
            {
                ModelNamesMostLikelyToMove = new HashSet<string>();
                SliderSetting = 4.0;
                RegroupApproved = false;
                RegroupNew = false;
                RegroupActive = false;
                RegroupReviewed = false;
                InsertIntoNew = true;
                InsertIntoActive = true;
                InsertIntoReviewed = true;
                InsertIntoResolved = false;
                InsertIntoApproved = false;
                MaxNumberUsed = 0;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string TestName { get; set; }

            public HashSet<string> ModelNamesMostLikelyToMove { get; set; }

            public int MaxNumberUsed { get; set; }

            /// <summary>
            /// The setter does not compare the new value with the old one, so assigning the same
            /// value still raises PropertyChanged. The same holds for every notifying property
            /// below.
            /// </summary>
            public double SliderSetting
            {
                get => sliderSetting;
                set
                {
                    sliderSetting = value;
                    OnPropertyChanged( nameof( SliderSetting ) );
                }
            }

            public bool RegroupApproved
            {
                get => regroupApproved;
                set
                {
                    regroupApproved = value;
                    OnPropertyChanged( nameof( RegroupApproved ) );
                }
            }

            public bool RegroupReviewed
            {
                get => regroupReviewed;
                set
                {
                    regroupReviewed = value;
                    OnPropertyChanged( nameof( RegroupReviewed ) );
                }
            }

            public bool RegroupNew
            {
                get => regroupNew;
                set
                {
                    regroupNew = value;
                    OnPropertyChanged( nameof( RegroupNew ) );
                }
            }

            public bool RegroupActive
            {
                get => regroupActive;
                set
                {
                    regroupActive = value;
                    OnPropertyChanged( nameof( RegroupActive ) );
                }
            }

            public bool InsertIntoNew
            {
                get => insertIntoNew;
                set
                {
                    insertIntoNew = value;
                    OnPropertyChanged( nameof( InsertIntoNew ) );
                }
            }

            public bool InsertIntoActive
            {
                get => insertIntoActive;
                set
                {
                    insertIntoActive = value;
                    OnPropertyChanged( nameof( InsertIntoActive ) );
                }
            }

            public bool InsertIntoReviewed
            {
                get => insertIntoReviewed;
                set
                {
                    insertIntoReviewed = value;
                    OnPropertyChanged( nameof( InsertIntoReviewed ) );
                }
            }

            public bool InsertIntoResolved
            {
                get => insertIntoResolved;
                set
                {
                    insertIntoResolved = value;
                    OnPropertyChanged( nameof( InsertIntoResolved ) );
                }
            }

            public bool InsertIntoApproved
            {
                get => insertIntoApproved;
                set
                {
                    insertIntoApproved = value;
                    OnPropertyChanged( nameof( InsertIntoApproved ) );
                }
            }

            /// <summary>
            /// The null-conditional invoke makes raising safe when no handler is subscribed.
            /// Handlers run synchronously on the thread that set the property.
            /// </summary>
            protected void OnPropertyChanged( string name )
            {
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
            }
        }
    }
}
