/*
 * Holds five numbered slots, each naming an event column and the third-party field it maps to,
 * with the value for that field and its Type.
 */
using System;

namespace TorlaVelDAL
{
    public class ThirdParty
    {
        //Pass the values in the event columns
        // ie: ART_Name
        public string fieldName1 { get; set; }
        // ie: ART -- Name is the Third party table, to pins charges
        public string fieldName1Ext { get; set; }
        /// <summary>
        /// Value placed in the fieldName1Ext field; its type is given by fieldName1ExtType.
        /// </summary>
        public string fieldName1ExtValue { get; set; }
        // ie: string
        public System.Type fieldName1ExtType { get; set; }

        /// <summary>
        /// Slots 2 to 5 repeat slot 1's four properties; every property is null until set.
        /// </summary>
        public string fieldName2 { get; set; }
        public string fieldName2Ext { get; set; }
        public string fieldName2ExtValue { get; set; }
        public System.Type fieldName2ExtType { get; set; }

        public string fieldName3 { get; set; }
        public string fieldName3Ext { get; set; }
        public string fieldName3ExtValue { get; set; }
        public System.Type fieldName3ExtType { get; set; }

        public string fieldName4 { get; set; }
        public string fieldName4Ext { get; set; }
        public string fieldName4ExtValue { get; set; }
        public System.Type fieldName4ExtType { get; set; }

        public string fieldName5 { get; set; }
        public string fieldName5Ext { get; set; }
        public string fieldName5ExtValue { get; set; }
        public System.Type fieldName5ExtType { get; set; }
    }
}
