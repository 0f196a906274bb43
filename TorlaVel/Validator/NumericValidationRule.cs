/*
 * Checks that bound text parses as the integer type named in NumericType. Names are matched
 * case-insensitively, and any other name accepts every value.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace TorlaVel.Validator
{
    /// <summary>
    /// NumericValidationRule
    /// </summary>
    public class NumericValidationRule : ValidationRule
    {
        private string numericType=string.Empty;
        // property variables
        private string errorMessage;

        #region PROPERTIES
        public string NumericType
        {
            get { return numericType; }
            set { numericType = value; }
        }
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }        
        #endregion
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);
            string numberString = (value ?? string.Empty).ToString();
            bool validate = true;
            // NumericType starts as an empty string, so with no type set validate stays true and
            // the rule passes.
            if(NumericType.ToLower()=="int"|| NumericType.ToLower() == "int32")
            {
                validate = int.TryParse(numberString, out int intNumber);
            }
            if (NumericType.ToLower() == "int16"||NumericType.ToLower()=="short")
            {
                // The range matters: "40000" fails for short but passes for int.
                validate = short.TryParse(numberString, out short shortNumber);
            }
            if (NumericType.ToLower() == "int64"||NumericType.ToLower()=="long")
            {
                // TryParse here uses the current culture, not the cultureInfo argument.
                validate = long.TryParse(numberString, out long longNumber);
            }
            if (!validate) result = new ValidationResult(false, ErrorMessage);
            return result;
        }       
    }
}
