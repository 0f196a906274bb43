/*
 * Public fields pair a value with its name and Type.
 */
using System;
namespace TorlaVelDAL
{
    public class Parameter
    {
        public object parameterValue;
        public string parameterName;
        public Type parameterType;
    }
}
