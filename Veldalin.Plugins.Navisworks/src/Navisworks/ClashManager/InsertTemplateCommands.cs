/*
 * Builds a clash naming pattern by inserting brace-delimited placeholder tokens at a caret
 * position inside ClashNaming. Each Insert method passes one token to AppendToClashNaming, which
 * pads it with spaces as needed, splices it in at textInsertPosition and moves the caret past it.
 * The distill variant instead clears the text and inserts the active model's configured distill
 * naming. Every assignment to ClashNaming or StartingIndex calls the RenameClashName hook, which
 * is empty here, before raising PropertyChanged, so a derived class can recompute names on each
 * edit. The public ICommand properties expose each insertion to bindings; each command is created
 * on first read and cached in its matching field.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;

using System.Windows.Input;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        public class InsertTemplateCommands : ObservableObject
        {
                /// <summary>
                /// Caret index into ClashNaming where the next token goes; it must stay between 0
                /// and the text length, or string.Insert throws. Derived classes may move it.
                /// </summary>
                protected int textInsertPosition;
                private int _startingIndex;
                /// <summary>
                /// Starts empty rather than null, so AppendToClashNaming can read its Length on
                /// first use.
                /// </summary>
                private string _clashNaming = "";

                /// <summary>
                /// Backing fields for the lazily built commands below; each stays null until its
                /// property is first read.
                /// </summary>
                private RelayCommand _insertNumberTemplateCommand;
                private RelayCommand _insertLevelTemplateCommand;
                private RelayCommand _insertNamingTemplateFromDistillCommand;
                private RelayCommand _insertAreaTemplateCommand;
                private RelayCommand _insertSelectionATemplateCommand;
                private RelayCommand _insertSelectionBTemplateCommand;
                private RelayCommand _insertTestNameTemplateCommand;
                private RelayCommand _insertYearTemplateCommand;
                private RelayCommand _insertMonthTemplateCommand;
                private RelayCommand _insertDayTemplateCommand;
                private RelayCommand _insertAssignmentTemplateCommand;
                private RelayCommand _insertOriginalClashNameTemplateCommand;
                private RelayCommand _insertGridline1TemplateCommand;
                private RelayCommand _insertGridline2TemplateCommand;
                private RelayCommand _insertItem1NameTemplateCommand;
                private RelayCommand _insertItem2NameTemplateCommand;


                /// <summary>
                /// Set to true on each insertion; this class never reads it.
                /// </summary>
                protected bool resetTextPosition = true;

                public InsertTemplateCommands()
                {
                }

                public int StartingIndex
                {
                        get => _startingIndex;
                        set
                        {
                                // The value is stored before the hook runs, so RenameClashName
                                // sees the new index.
                                _startingIndex = value;
                                RenameClashName();
                                OnPropertyChanged(nameof(StartingIndex));
                        }
                }
                public string ClashNaming
                {
                        get => _clashNaming;
                        set
                        {
                                // The text is stored before the hook runs, so RenameClashName sees
                                // the new pattern.
                                _clashNaming = value;
                                RenameClashName();
                                OnPropertyChanged(nameof(ClashNaming));
                        }
                }

                /// <summary>
                /// Override point called after every assignment to ClashNaming or StartingIndex,
                /// including the intermediate assignments made during insertions; the base does
                /// nothing.
                /// </summary>
                protected virtual void RenameClashName() { }

                private void ApplyDistillNamingTemplate()
                {
                        // Resetting the caret and clearing the text make this a replacement, so
                        // the configured naming ends up as the whole text. Clearing fires
                        // RenameClashName once with an empty name before the append fires it
                        // again.
                        textInsertPosition = 0;
                        ClashNaming = string.Empty;
                        SettingsModel settings = SettingsModel.GetSettingsForActiveModel();
                        AppendToClashNaming(settings.DistillGroupNaming);
                }

                private void AppendToClashNaming(string toAppend)
                {
                        resetTextPosition = true;
                        string leadingSpace = "";
                        string trailingSpace = "";
                        // Spaces are added only where the neighbouring character is not already a
                        // space, and none at all when the text is empty. Example: text "A B",
                        // caret 1, token "{#}": char 0 is 'A', so a leading space is needed; char
                        // 1 is a space, so no trailing one is added. The padded token " {#}" gives
                        // the text "A {#} B".
                        if (_clashNaming.Length > 0)
                        {
                                if (textInsertPosition > 0)
                                {
                                        leadingSpace = _clashNaming[textInsertPosition - 1] == ' ' ? string.Empty : " ";
                                }
                                if (_clashNaming.Length > textInsertPosition)
                                {
                                        trailingSpace = _clashNaming[textInsertPosition] == ' ' ? string.Empty : " ";
                                }
                        }
                        toAppend = leadingSpace + toAppend + trailingSpace;
                        int index = textInsertPosition;
                        // The caret moves before ClashNaming is assigned, so the hook fired by
                        // that assignment already sees the caret after the inserted text; in the
                        // example it becomes 5, just before " B".
                        textInsertPosition += toAppend.Length;
                        ClashNaming = ClashNaming.Insert(index, toAppend);
                }

                protected void InsertNumberTemplate()
                {
                        AppendToClashNaming("{#}");
                }

                protected void InsertTestNameTemplate()
                {
                        AppendToClashNaming("{TestName}");
                }
                protected void InsertSelectionATemplate()
                {
                        AppendToClashNaming("{SelectionA}");
                }

                protected void InsertSelectionBTemplate()
                {
                        AppendToClashNaming("{SelectionB}");
                }

                protected void InsertLevelTemplate()
                {
                        AppendToClashNaming("{Level}");
                }


                protected void InsertDistillNamingTemplate()
                {
                        ApplyDistillNamingTemplate();
                }

                protected void InsertAreaTemplate()
                {
                        AppendToClashNaming("{Area}");
                }

                protected void InsertYearTemplate()
                {
                        AppendToClashNaming("{Year}");
                }

                protected void InsertMonthTemplate()
                {
                        AppendToClashNaming("{Month}");
                }

                protected void InsertDayTemplate()
                {
                        AppendToClashNaming("{Day}");
                }

                protected void InsertAssignmentTemplate()
                {
                        AppendToClashNaming("{Assignment}");
                }

                protected void InsertExistingClashName()
                {
                        AppendToClashNaming("{ExistingClashName}");
                }
                protected void InsertGridline1()
                {
                        AppendToClashNaming("{Gridline1}");
                }
                protected void InsertGridline2()
                {
                        AppendToClashNaming("{Gridline2}");
                }

                protected void InsertItem1Name()
                {
                        AppendToClashNaming("{Item1Name}");
                }

                protected void InsertItem2Name()
                {
                        AppendToClashNaming("{Item2Name}");
                }


                /// <summary>
                /// Created on first read and then reused, so all bindings share one command
                /// instance per insertion.
                /// </summary>
                public ICommand InsertNumberTemplateCommand => _insertNumberTemplateCommand ??= new RelayCommand(param => InsertNumberTemplate(), null);

                public ICommand InsertLevelTemplateCommand => _insertLevelTemplateCommand ??= new RelayCommand(param => InsertLevelTemplate(), null);

                /// <summary>
                /// Unlike the other commands, this one replaces the whole text instead of inserting
                /// at the caret.
                /// </summary>
                public ICommand InsertNamingTemplateFromDistill => _insertNamingTemplateFromDistillCommand ??= new RelayCommand(param => InsertDistillNamingTemplate(), null);
                public ICommand InsertAreaTemplateCommand => _insertAreaTemplateCommand ??= new RelayCommand(param => InsertAreaTemplate(), null);

                public ICommand InsertSelectionATemplateCommand => _insertSelectionATemplateCommand ??= new RelayCommand(param => InsertSelectionATemplate(), null);

                public ICommand InsertSelectionBTemplateCommand => _insertSelectionBTemplateCommand ??= new RelayCommand(param => InsertSelectionBTemplate(), null);

                public ICommand InsertTestNameTemplateCommand => _insertTestNameTemplateCommand ??= new RelayCommand(param => InsertTestNameTemplate(), null);

                public ICommand InsertYearTemplateCommand => _insertYearTemplateCommand ??= new RelayCommand(param => InsertYearTemplate(), null);

                public ICommand InsertMonthTemplateCommand => _insertMonthTemplateCommand ??= new RelayCommand(param => InsertMonthTemplate(), null);

                public ICommand InsertDayTemplateCommand => _insertDayTemplateCommand ??= new RelayCommand(param => InsertDayTemplate(), null);

                public ICommand InsertAssignmentTemplateCommand => _insertAssignmentTemplateCommand ??= new RelayCommand(param => InsertAssignmentTemplate(), null);

                public ICommand InsertOriginalClashNameTemplateCommand => _insertOriginalClashNameTemplateCommand ??= new RelayCommand(param => InsertExistingClashName(), null);

                public ICommand InsertGridline1TemplateCommand => _insertGridline1TemplateCommand ??= new RelayCommand(param => InsertGridline1(), null);

                public ICommand InsertGridline2TemplateCommand => _insertGridline2TemplateCommand ??= new RelayCommand(param => InsertGridline2(), null);

                public ICommand InsertItem1NameTemplateCommand => _insertItem1NameTemplateCommand ??= new RelayCommand(param => InsertItem1Name(), null);

                public ICommand InsertItem2NameTemplateCommand => _insertItem2NameTemplateCommand ??= new RelayCommand(param => InsertItem2Name(), null);
        }
}
