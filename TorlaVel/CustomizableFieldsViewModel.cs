/*
 * Loads five custom-field parameters, three for visitors and two for hosts, into bindable value
 * and display-flag properties, and writes back whatever the user changed. The constructor reads
 * each parameter once, or builds a blank one in group "CF" when none comes back, then copies its
 * value and flag into the properties the window binds to. Save passes each held parameter and its
 * edited properties to SaveSystemParameter, which updates, inserts or skips it and reports an
 * error text. The held parameters are the shared state: they are the baseline every later Save
 * compares against, and an insert replaces them.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TorlaVelDAL.Entities;

namespace TorlaVel
{
    /// <summary>
    /// Edits three visitor and two host custom fields. Each field has a value and a flag that shows
    /// or hides it.
    /// </summary>
    class CustomizableFieldsViewModel : BindableBase
    {
        public ICommand ShowCommand { get; private set; }
        /// <summary>
        /// Each of these five holds the last read or inserted record for one field; the constructor
        /// overwrites these initial instances, and SaveSystemParameter may replace them after an
        /// insert.
        /// </summary>
        SystemParameter sysParam_Visitor_1 = new SystemParameter();
        SystemParameter sysParam_Visitor_2 = new SystemParameter();
        SystemParameter sysParam_Visitor_3 = new SystemParameter();
        SystemParameter sysParam_Host_1 = new SystemParameter();
        SystemParameter sysParam_Host_2 = new SystemParameter();
        private string cf_Visitor_1;
        private string cf_Visitor_2;
        private string cf_Visitor_3;
        private bool isChecked_Visitor_1;
        private bool isChecked_Visitor_2;
        private bool isChecked_Visitor_3;
        private string cf_Host_1;
        private string cf_Host_2;
        private bool isChecked_Host_1;
        private bool isChecked_Host_2;
        /// <summary>
        /// Both commands are created on first read of their property and reused after that.
        /// </summary>
        private RelayCommand acceptCommand;
        private RelayCommand cancelCommand;

        public CustomizableFieldsViewModel()
        {
            ShowCommand = new DelegateCommand(ShowMethod);
            // When the helper gives back null, the fallback carries only the group and a name such
            // as "Visitor_1" or "Host_2", so a later insert for it still lands under that name.
            SystemParameter CustomField(string personType, int number) =>
                Helper.GetCustomField(personType, number) ?? new SystemParameter { ParameterGroup = "CF", ParameterName = personType + "_" + number };
            sysParam_Visitor_1 = CustomField("Visitor", 1);
            sysParam_Visitor_2 = CustomField("Visitor", 2);
            sysParam_Visitor_3 = CustomField("Visitor", 3);
            // A missing parameter shows as an empty value with the default display flag, and a
            // value saved for it makes its row.
            CF_Visitor_1 = sysParam_Visitor_1.ParameterValue;
            // Going through the properties rather than the fields raises PropertyChanged, so a
            // window already bound sees the loaded values.
            IsChecked_Visitor_1 = sysParam_Visitor_1.IsDisplayed;
            CF_Visitor_2 = sysParam_Visitor_2.ParameterValue;
            IsChecked_Visitor_2 = sysParam_Visitor_2.IsDisplayed;
            CF_Visitor_3 = sysParam_Visitor_3.ParameterValue;
            IsChecked_Visitor_3 = sysParam_Visitor_3.IsDisplayed;

            // Host fields follow the same pattern as the visitor fields above, numbered 1 and 2
            // only.
            sysParam_Host_1 = CustomField("Host", 1);
            sysParam_Host_2 = CustomField("Host", 2);
            CF_Host_1 = sysParam_Host_1.ParameterValue;
            IsChecked_Host_1 = sysParam_Host_1.IsDisplayed;
            CF_Host_2 = sysParam_Host_2.ParameterValue;
            IsChecked_Host_2 = sysParam_Host_2.IsDisplayed;
        }
        private void ShowMethod()
        {
            // Show returns at once, so the new window stays open alongside the caller.
            CustomizableFields customFieldsWindow = new CustomizableFields();
            customFieldsWindow.Show();
        }
        /// <summary>
        /// Each of the ten value and flag properties raises PropertyChanged only when the new value
        /// differs, by Equals, from the stored one.
        /// </summary>
        public string CF_Visitor_1
        {
            get => cf_Visitor_1;
            set
            {
                if (Equals(cf_Visitor_1, value)) return;
                cf_Visitor_1 = value;
                OnPropertyChanged("CF_Visitor_1");
            }
        }
        public string CF_Visitor_2
        {
            get => cf_Visitor_2;
            set
            {
                if (Equals(cf_Visitor_2, value)) return;
                cf_Visitor_2 = value;
                OnPropertyChanged("CF_Visitor_2");
            }
        }
        public string CF_Visitor_3
        {
            get => cf_Visitor_3;
            set
            {
                if (Equals(cf_Visitor_3, value)) return;
                cf_Visitor_3 = value;
                OnPropertyChanged("CF_Visitor_3");
            }
        }
        public bool IsChecked_Visitor_1
        {
            get => isChecked_Visitor_1;
            set
            {
                if (Equals(isChecked_Visitor_1, value)) return;
                isChecked_Visitor_1 = value;
                OnPropertyChanged("IsChecked_Visitor_1");
            }
        }
        public bool IsChecked_Visitor_2
        {
            get => isChecked_Visitor_2;
            set
            {
                if (Equals(isChecked_Visitor_2, value)) return;
                isChecked_Visitor_2 = value;
                OnPropertyChanged("IsChecked_Visitor_2");
            }
        }
        public bool IsChecked_Visitor_3
        {
            get => isChecked_Visitor_3;
            set
            {
                if (Equals(isChecked_Visitor_3, value)) return;
                isChecked_Visitor_3 = value;
                OnPropertyChanged("IsChecked_Visitor_3");
            }
        }
        public string CF_Host_1
        {
            get => cf_Host_1;
            set
            {
                if (Equals(cf_Host_1, value)) return;
                cf_Host_1 = value;
                OnPropertyChanged("CF_Host_1");
            }
        }
        public string CF_Host_2
        {
            get => cf_Host_2;
            set
            {
                if (Equals(cf_Host_2, value)) return;
                cf_Host_2 = value;
                OnPropertyChanged("CF_Host_2");
            }
        }
        public bool IsChecked_Host_1
        {
            get => isChecked_Host_1;
            set
            {
                if (Equals(isChecked_Host_1, value)) return;
                isChecked_Host_1 = value;
                OnPropertyChanged("IsChecked_Host_1");
            }
        }
        public bool IsChecked_Host_2
        {
            get => isChecked_Host_2;
            set
            {
                if (Equals(isChecked_Host_2, value)) return;
                isChecked_Host_2 = value;
                OnPropertyChanged("IsChecked_Host_2");
            }
        }
        public ICommand AcceptCommand
        {
            get
            {
                // Save takes the command parameter only to match the RelayCommand signature and
                // does not use it.
                if (acceptCommand == null) acceptCommand = new RelayCommand(Save);
                return acceptCommand;
            }
        }

        /// <summary>
        /// Saves all five fields, then reports the outcome and always closes the window, even if a
        /// save failed.
        /// </summary>
        public void Save(object obj)
        {
            #region Valores a insertar
            string errorCF_Host_1 = string.Empty;
            string errorCF_Host_2 = string.Empty;
            string errorCF_Visitor_1 = string.Empty;
            string errorCF_Visitor_2 = string.Empty;
            string errorCF_Visitor_3 = string.Empty;
            #endregion
            #region Guardar datos
            bool noChange_Host1 = false;
            bool noChange_Host2 = false;
            bool noChange_Visitor1 = false;
            bool noChange_Visitor2 = false;
            bool noChange_Visitor3 = false;
            // The five saves run one after another regardless of earlier results, so one failure
            // does not stop the rest from being written.
            noChange_Host1 = SaveSystemParameter(ref sysParam_Host_1, CF_Host_1, IsChecked_Host_1, out errorCF_Host_1);
            noChange_Host2 = SaveSystemParameter(ref sysParam_Host_2, CF_Host_2, IsChecked_Host_2, out errorCF_Host_2);
            noChange_Visitor1 = SaveSystemParameter(ref sysParam_Visitor_1, CF_Visitor_1, IsChecked_Visitor_1, out errorCF_Visitor_1);
            noChange_Visitor2 = SaveSystemParameter(ref sysParam_Visitor_2, CF_Visitor_2, IsChecked_Visitor_2, out errorCF_Visitor_2);
            noChange_Visitor3 = SaveSystemParameter(ref sysParam_Visitor_3, CF_Visitor_3, IsChecked_Visitor_3, out errorCF_Visitor_3);
            #endregion
            #region Mensajes
            // Every field reported no change.
            if (noChange_Host1 && noChange_Host2 && noChange_Visitor1 && noChange_Visitor2 && noChange_Visitor3)
            {
                // This branch wins over the error check safely, because SaveSystemParameter
                // reports no change only in the path where it also sets an empty result.
                MessageBox.Show(Language.getString("noChanges"));
            }
            else if (string.IsNullOrEmpty(errorCF_Host_1) &&
                string.IsNullOrEmpty(errorCF_Host_2) &&
                string.IsNullOrEmpty(errorCF_Visitor_1) &&
                string.IsNullOrEmpty(errorCF_Visitor_2) &&
                string.IsNullOrEmpty(errorCF_Visitor_3))
            {
                // Reached when at least one field changed and none returned an error text.
                MessageBox.Show(Language.getString("modifiedSuccesful"));
            }
            else
            {
                // Only the error texts are listed, one line for each field that failed.
                string errorMessage = string.Empty;
                // The list shows visitor fields before host fields, although the saves ran host
                // first; for example, a failed insert on visitor field 2 alone gives the single
                // line "Visitante: Campo 2: " followed by its error text.
                if (!string.IsNullOrEmpty(errorCF_Visitor_1)) errorMessage += "Visitante: Campo 1: " + errorCF_Visitor_1 + "\r\n";
                if (!string.IsNullOrEmpty(errorCF_Visitor_2)) errorMessage += "Visitante: Campo 2: " + errorCF_Visitor_2 + "\r\n";
                if (!string.IsNullOrEmpty(errorCF_Visitor_3)) errorMessage += "Visitante: Campo 3: " + errorCF_Visitor_3 + "\r\n";
                if (!string.IsNullOrEmpty(errorCF_Host_1)) errorMessage += "Anfitrión: Campo 1: " + errorCF_Host_1 + "\r\n";
                if (!string.IsNullOrEmpty(errorCF_Host_2)) errorMessage += "Anfitrión: Campo 2: " + errorCF_Host_2 + "\r\n";
                // Drops the trailing "\r\n". This branch runs only when at least one line was
                // added, so the string is never shorter than 2 characters.
                errorMessage = errorMessage.Remove(errorMessage.Length - 2);
                MessageBox.Show(errorMessage);
            }
            // This is the same action CloseCancel invokes, so accepting ends the window the same
            // way cancelling does.
            CancelAction.Invoke();
            #endregion
        }
        /// <summary>
        /// Returns true only when both the value and the flag match the stored parameter. result is
        /// empty on success, or holds an error text if the save fails.
        /// </summary>
        public bool SaveSystemParameter(ref SystemParameter sysParameter, string parameterValue, bool isDisplayed, out string result)
        {
            // actualizar 
            bool noChange = false;
            // A flag-only change updates the stored record in place.
            if (!Equals(sysParameter.IsDisplayed, isDisplayed) && Equals(sysParameter.ParameterValue, parameterValue))
            {
                // The flag is set on the held record first so the update call sends the new flag;
                // the value is unchanged in this branch.
                sysParameter.IsDisplayed = isDisplayed;
                if (!Helper.UpdateSystemParameter(sysParameter))
                {
                    result = Language.getString("modifiedError");
                }
                else
                {
                    result = "";
                }
            }
            //actualizar y mostrar
            else if (!Equals(sysParameter.ParameterValue, parameterValue))
            {
                // An empty value is stored as a single space.
                if (string.IsNullOrEmpty(parameterValue)) parameterValue = " ";
                // A changed value is written as a new record instead of updating the held one;
                // group and name are copied so it belongs to the same field.
                SystemParameter sysParam = new SystemParameter();
                sysParam.IsDisplayed = isDisplayed;
                sysParam.ParameterValue = parameterValue;
                sysParam.ParameterGroup = sysParameter.ParameterGroup;
                sysParam.ParameterName = sysParameter.ParameterName;
                // ref lets the helper replace the instance it was given before it is kept below.
                if (!Helper.InsertSystemParameter(ref sysParam))
                    result = Language.getString("insertRecordError");
                else
                {
                    result = "";
                    // Swapping the caller's field for the inserted record makes the next Save
                    // compare against what was just written.
                    sysParameter = sysParam;
                }
            }
            else
            {
                // Both value and flag match the held record, compared with Equals, so null and
                // null count as equal and nothing is saved.
                result = "";
                noChange = true;
            }
            return noChange;
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null) cancelCommand = new RelayCommand(CloseCancel);
                return cancelCommand;
            }
        }

        public Action CancelAction { get; set; }
        public void CloseCancel(object obj)
        {
            CancelAction.Invoke();
        }

    }
}
