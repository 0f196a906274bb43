/*
 * Backs a visitor search dialog: the user picks a visitor from a name combobox or types details
 * and runs Search, the chosen visitor's data fills the form, and Accept can change that visitor's
 * barred flag. Picking or finding a visitor goes through SelectedVisitorComboBox and then
 * SelectedVisitor, whose setter copies the shown fields from the Visitor and enables Accept. The
 * public visitor field is the dialog's result. Accept sets it to the selected visitor and
 * CloseCancel sets it to null, and both then call CancelAction.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Media.Imaging;
using TorlaVelDAL.Entities;
using System.Data;
using System.Windows.Input;
using static TorlaVel.Helper;

namespace TorlaVel
{
    class SearchVisitorViewModel : BindableBase
    {
        public ObservableCollection<Host> cb_SearchVisitor_VisitorCompany { get; private set; }
        /// <summary>
        /// Distinct company names taken from the loaded visitors rather than from the host list.
        /// </summary>
        public ObservableCollection<String> cb_SearchVisitor_Company { get; private set; }
        public ObservableCollection<DocType> cb_SearchVisitor_DocTypeName { get; private set; }
        /// <summary>
        /// Each loaded visitor wrapped for the name combobox; built once, so visitors found by
        /// Search are not added to it.
        /// </summary>
        public ObservableCollection<VisitorComboBox> cb_SearchVisitor_FullName { get; private set; }
        
        /// <summary>
        /// Result of the dialog: starts as an empty Visitor, is set by Accept and is nulled by
        /// CloseCancel.
        /// </summary>
        public Visitor visitor = new Visitor();
        private VisitorComboBox selectedVisitorComboBox;

        /// <summary>
        /// Read-only marker, Visible only when the shown visitor is stored as barred.
        /// </summary>
        private Visibility isBlackListed = Visibility.Hidden;

        /// <summary>
        /// Editable barred flag; Accept compares it with the stored value to decide whether to
        /// save.
        /// </summary>
        private bool isBlackListedChecked;

        private Visitor selectedVisitor;
        private String fullName;
        private DocType selectedDoctype;
        private String docNumber;
        private bool isMale;
        private bool isFemale;
        private String phoneNumber;
        private String selectedCompany;
        private string comment;
        private ImageSource sourceImage;

        private RelayCommand cancelCommand;
        private RelayCommand acceptCommand;

        private RelayCommand searchCommand;

        /// <summary>
        /// Stays false until a visitor is shown.
        /// </summary>
        private bool isAcceptEnabled = false;
        public SearchVisitorViewModel()
        {
            //Fill comboboxes
            cb_SearchVisitor_VisitorCompany = new ObservableCollection<Host>();
            Helper.getHostList().ForEach(cb_SearchVisitor_VisitorCompany.Add);

            cb_SearchVisitor_Company = new ObservableCollection<string>();
            cb_SearchVisitor_DocTypeName = new ObservableCollection<DocType>();
            Helper.getDocTypeList().ForEach(cb_SearchVisitor_DocTypeName.Add);

            cb_SearchVisitor_FullName = new ObservableCollection<VisitorComboBox>();
            Helper.getVisitorList().Select(t => new VisitorComboBox { visitor = t }).ToList().ForEach(cb_SearchVisitor_FullName.Add);
            // Null companies become empty strings before Distinct, so the companies "A", null, "A"
            // and "" give the two entries "A" and "".
            cb_SearchVisitor_FullName.Select(t => t.visitor.Company??string.Empty).Distinct().ToList().ForEach(cb_SearchVisitor_Company.Add);
        }
        
        public VisitorComboBox SelectedVisitorComboBox
        {
            get
            {
                return selectedVisitorComboBox;
            }

            set
            {
                if (object.Equals(selectedVisitorComboBox, value))
                    return;

                selectedVisitorComboBox = value;
                OnPropertyChanged("SelectedVisitorComboBox");
                // A null wrapper clears the form through SelectedVisitor.
                if (selectedVisitorComboBox != null)
                    SelectedVisitor = selectedVisitorComboBox.visitor;
                else
                    SelectedVisitor = null;

            }
        }

        public Visibility IsBlackListed
        {
            get
            {
                return isBlackListed;
            }

            set
            {
                if (object.Equals(isBlackListed, value))
                    return;

                isBlackListed = value;
                OnPropertyChanged("IsBlackListed");
            }
        }

        public bool IsBlackListedChecked
        {
            get
            {
                return isBlackListedChecked;
            }

            set
            {
                if (object.Equals(isBlackListedChecked, value))
                    return;

                isBlackListedChecked = value;
                OnPropertyChanged("IsBlackListedChecked");
            }
        }

        public Visitor SelectedVisitor
        {
            get
            {
                return selectedVisitor;
            }

            set
            {
                if (object.Equals(selectedVisitor, value))
                {
                    return;
                }
                selectedVisitor = value;
                OnPropertyChanged("SelectedVisitor");

                if (selectedVisitor != null)
                {
                    // The doc type is matched by id within the loaded list; if no entry has that
                    // id, SelectedDoctype becomes null.
                    SelectedDoctype = cb_SearchVisitor_DocTypeName.FirstOrDefault(t => t.DocTypeId == selectedVisitor.DocTypeId);
                    DocNumber = selectedVisitor.DocNumber.ToString();
                    // Only "M" counts as male; any other value, including null, shows female
                    // through the IsMale/IsFemale pairing.
                    IsMale = selectedVisitor.Gender == "M";
                    PhoneNumber = selectedVisitor.PhoneNumber;
                    SelectedCompany = selectedVisitor.Company;
                    FullName = selectedVisitor.FirstName + " " + selectedVisitor.LastName;
                    Comment = selectedVisitor.Comments;
                    // The marker and the checkbox both start from the stored flag, so Accept saves
                    // nothing until the user changes the checkbox.
                    IsBlackListed = selectedVisitor.IsBlackListed?Visibility.Visible: Visibility.Hidden;
                    IsBlackListedChecked = selectedVisitor.IsBlackListed;
                    SourceImage = Helper.LoadImage(selectedVisitor.PhotoImage);
                    IsAcceptEnabled = true;
                }
                else
                {
                    // The reset leaves FullName, Comment and both barred fields as they were, so a
                    // typed name and comment are still passed to Search.
                    SelectedDoctype = null;
                    DocNumber = string.Empty;
                    // Reset to male; IsFemale follows to false.
                    IsMale = true;
                    PhoneNumber = string.Empty;
                    SelectedCompany = null;
                    //Set Default image
                    SourceImage = setDefaultImage();
                    IsAcceptEnabled = false;
                }
            }
        }

        public string FullName
        {
            get
            {
                return fullName;
            }

            set
            {
                if (object.Equals(fullName, value))
                    return;

                fullName = value;
                OnPropertyChanged("FullName");
            }
        }
        
        public DocType SelectedDoctype
        {
            get
            {
                return selectedDoctype;
            }

            set
            {
                if (object.Equals(selectedDoctype, value))
                    return;

                selectedDoctype = value;
                OnPropertyChanged("SelectedDoctype");
            }
        }

        public string DocNumber
        {
            get
            {
                return docNumber;
            }

            set
            {
                if (object.Equals(docNumber, value))
                    return;

                docNumber = value;
                OnPropertyChanged("DocNumber");
            }
        }

        public bool IsMale
        {
            get
            {
                return isMale;
            }

            set
            {
                if (object.Equals(isMale, value))
                    return;

                isMale = value;
                OnPropertyChanged("IsMale");
                // IsMale and IsFemale keep each other opposite. Setting IsMale true sets IsFemale
                // false, whose setter assigns IsMale true again; that equals the stored value and
                // returns, which ends the recursion.
                IsFemale = !IsMale;
            }
        }

        public bool IsFemale
        {
            get
            {
                return isFemale;
            }

            set
            {
                if (object.Equals(isFemale, value))
                    return;

                isFemale = value;
                OnPropertyChanged("IsFemale");
                IsMale = !IsFemale;
            }
        }

        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }

            set
            {
                if (object.Equals(phoneNumber, value))
                    return;

                phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        public string SelectedCompany
        {
            get
            {
                return selectedCompany;
            }

            set
            {
                if (object.Equals(selectedCompany, value))
                    return;

                selectedCompany = value;
                OnPropertyChanged("SelectedCompany");
            }
        }

        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                if (object.Equals(comment, value))
                    return;

                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public ImageSource SourceImage
        {
            get
            {
                // Falls back to the default picture on first read, so the getter never returns
                // null.
                if (sourceImage == null)
                    sourceImage = setDefaultImage();
                return sourceImage;
            }
            set
            {
                if (object.Equals(sourceImage, value))
                    return;

                sourceImage = value;
                OnPropertyChanged("SourceImage");
            }
        }
        /// <summary>
        /// Loads a silhouette PNG from the application resources through a WPF pack URI. Each call
        /// creates a new BitmapImage.
        /// </summary>
        private BitmapImage setDefaultImage()
        {
            BitmapImage bmimg = new BitmapImage();
            bmimg.BeginInit();
            bmimg.UriSource = new Uri("pack://application:,,,/Resources/silueta.png", UriKind.Absolute);
            bmimg.EndInit();
            return bmimg;
        }
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                    cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }

        public Action CancelAction { get; set; }

        /// <summary>
        /// Clears the form through SelectedVisitor, then nulls the result so a cancelled dialog
        /// yields no visitor.
        /// </summary>
        public void CloseCancel(object obj)
        {
            SelectedVisitor = null;
            visitor = null;
            this.CancelAction();
        }

        public ICommand AcceptCommand
        {
            get
            {
                if (acceptCommand == null)
                    acceptCommand = new RelayCommand(Accept);
                return acceptCommand;
            }
        }

        /// <summary>
        /// The visitor is written back only when the barred flag differs from the stored value. A
        /// comment changed on its own is not saved. With no visitor selected, nothing is written.
        /// </summary>
        public void Accept(object obj)
        {
            Visitor preVisitor = SelectedVisitor;
            if (preVisitor != null && IsBlackListedChecked != preVisitor.IsBlackListed)
            {
                preVisitor.Comments = Comment;
                preVisitor.IsBlackListed = IsBlackListedChecked;
                // The Visitor is changed in place before the call, so the combobox entry it came
                // from also shows the new flag and comment.
                Helper.UpdateVisitor(preVisitor);
            }
            // Set even when nothing was saved, and null when no visitor was selected.
            visitor = preVisitor;//Visitor Object to return.
            SelectedVisitor = preVisitor;//Fill Data from visitor search passed.
            this.CancelAction();
        }

        public ICommand SearchCommand
        {
            get
            {
                if (searchCommand == null)
                    searchCommand = new RelayCommand(Search);
                return searchCommand;
            }
        }
        
        /// <summary>
        /// Runs only when no visitor is shown; otherwise the command does nothing. All form fields,
        /// both gender flags included, go to Helper.getVisitor. The result is wrapped so it reaches
        /// the form through the same setters as a combobox pick. If the lookup yields null, the
        /// form and Accept stay as they were.
        /// </summary>
        public void Search(object obj)
        {
            if(SelectedVisitor == null)
            {
                SelectedVisitorComboBox = new VisitorComboBox { visitor = Helper.getVisitor(FullName, SelectedDoctype, DocNumber, PhoneNumber, SelectedCompany, Comment, IsMale, IsFemale) };
            }
            
        }

        /// <summary>
        /// Follows SelectedVisitor: true once a visitor is shown and false when the selection is
        /// cleared.
        /// </summary>
        public bool IsAcceptEnabled
        {
            get
            {
                return isAcceptEnabled;
            }
            set
            {
                if (object.Equals(isAcceptEnabled, value))
                    return;

                isAcceptEnabled = value;
                OnPropertyChanged("IsAcceptEnabled");
            }
        }
        
    }
}
