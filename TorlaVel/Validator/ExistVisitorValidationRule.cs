/*
 * Checks that a document number typed for a visitor is not already used by another stored visitor
 * of the same document type. Validate parses the text as a long, accepts it if it belongs to the
 * visitor in SelectedVisitor, and otherwise looks it up through Helper.getVisitor with the reused
 * qVisitor query object. Both error messages come from Language rather than from the ErrorMessage
 * property.
 */
using TorlaVelDAL.Entities;
using System.Globalization;
using System.Windows.Controls;

namespace TorlaVel.Validator
{
    public class ExistVisitorValidationRule : ValidationRule
    {
        #region PROPERTIES
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }
        public DocType SelectedDocType
        {
            get { return selectedDocType; }
            set { selectedDocType = value; }
        }
        public string DocNumber
        {
            get { return docNumber; }
            set { docNumber = value; }
        }
        public Visitor SelectedVisitor
        {
            get { return selectedVisitor; }
            set { selectedVisitor = value; }
        }
        public string ValidationVisitorError
        {
            get { return validationVisitorError; }
            set { validationVisitorError = value; }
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
            // Default message for a taken number; it is replaced only when the text is not
            // numeric.
            string strValidationVisitorError = Language.getString("validationVisitoErrorValidator");

            ValidationResult result = new ValidationResult(true, null);
            string strDocNumber = (value ?? string.Empty).ToString();
            bool validate = false;
            // Empty text, a null doc type or a DocTypeId of zero or less skips every check and
            // passes.
            if (!string.IsNullOrEmpty(strDocNumber) && SelectedDocType != null && SelectedDocType.DocTypeId > 0)
            {
                if (long.TryParse(strDocNumber, out long docNumber))
                {
                    // The parsed value is compared, so "007" is matched as "7". This lets the
                    // selected visitor keep their own number without failing.
                    if (SelectedVisitor != null && SelectedVisitor.DocNumber == docNumber.ToString() && SelectedVisitor.DocTypeId == SelectedDocType.DocTypeId)
                    {
                        validate = true;
                    }
                    else
                    {
                        // The same qVisitor instance is overwritten on each call, with only these
                        // two fields set before the lookup.
                        qVisitor.DocNumber = docNumber.ToString();
                        qVisitor.DocTypeId = SelectedDocType.DocTypeId;
                        Visitor sVisitor = Helper.getVisitor(qVisitor);
                        // A non-null result means another visitor already holds this number and
                        // type.
                        if (sVisitor != null) validate = false;
                        else validate = true;
                    }
                }
                else
                {
                    validate = false;
                    // Non-numeric text gets its own message.
                    strValidationVisitorError =Language.getString("validationVisitoErrorValidatorNum");
                }

                if (!validate) result = new ValidationResult(false, strValidationVisitorError);
            }
            return result;
        }
        // property variables
        private string errorMessage;
        private DocType selectedDocType;
        private string docNumber;
        private Visitor selectedVisitor;
        private Visitor qVisitor = new Visitor();
        private string validationVisitorError;

    }
}
