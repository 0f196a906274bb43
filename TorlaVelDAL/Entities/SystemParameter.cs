/*
 * Holds one named setting as a string value, grouped by ParameterGroup, with IsDisplayed flag.
 */
using System;

namespace TorlaVelDAL.Entities
{
    public class SystemParameter
    {
        public int SystemParameterId { get; set; }
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
        public bool IsDisplayed { get; set; }
        public string ParameterGroup { get; set; }
        public System.DateTime CreationDateTime { get; set; }
    }
}
