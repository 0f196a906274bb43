/*
 * Describes one condition of a where clause: a field name, an operator, a value with its Type, and
 * the conjunction that links it to other conditions.
 */
using System;
namespace TorlaVelDAL
{
    public class WhereObject
    {
        public string fieldName = string.Empty;
        public object fieldValue;
        public Type fieldType;
        public string whereOperator;
        public string whereConjunction;

        /// <summary>
        /// Arguments run field, operator, value, type, conjunction, which differs from field
        /// declaration order.
        /// </summary>
        public WhereObject(string fieldName, string whereOperator, object fieldValue, Type fieldType, string whereConjunction)
        {
            this.fieldName = fieldName;
            this.fieldValue = fieldValue;
            this.fieldType = fieldType;
            this.whereOperator = whereOperator;
            this.whereConjunction = whereConjunction;
        }

        /// <summary>
        /// Leaves the three strings empty rather than null, and value and type null.
        /// </summary>
        public WhereObject()
        {
            fieldName = string.Empty;
            fieldValue = null;
            fieldType = null;
            whereOperator = string.Empty;
            whereConjunction = string.Empty;
        }
    }
}
