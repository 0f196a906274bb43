using TorlaVelDAL.Entities;
using System.Globalization;
using System.Windows.Controls;

namespace TorlaVel.Validator
{
    public class ExistCardValidationRule : ValidationRule
    {
        #region VARIABLES
        // property variables
        private string errorMessage;
        #endregion

        #region PROPERTIES
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }       
        #endregion

        /// <summary>
        /// Validation 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            string strCardNumber = (value ?? string.Empty).ToString();
            bool validate = false;
            // Empty or null input passes, so a field left blank shows no error.
            if (!string.IsNullOrEmpty(strCardNumber))
            {
                if (int.TryParse(strCardNumber, out int cardnumber))
                {
                    // A number passes only while no stored card has it.
                    validate = Helper.getCardCode(strCardNumber) == null;
                }
                else validate = false;

                // Text that is not a whole number fails.
                if (!validate) result = new ValidationResult(false, ErrorMessage);
            }
            return result;
        }
    }

}
