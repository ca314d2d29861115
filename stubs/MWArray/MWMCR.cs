// Stand-in for MathWorks.MATLAB.NET.Utility.MWMCR, the MATLAB Runtime instance that a MATLAB
// Compiler wrapper evaluates its functions on. The runtime counts as initialized so the wrapper's
// own start-up code runs; evaluating any function throws, because neither the MATLAB Runtime nor
// the component archive (CALIB.ctf) is present here.
using System;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR
    {
        public static bool MCRAppInitialized => true;

        private readonly string ctfPath;

        public MWMCR(string componentId, string ctfPath, Stream embeddedCtf, bool isLibrary)
        {
            this.ctfPath = ctfPath;
        }

        public object EvaluateFunction(string functionName, params object[] argsIn)
        {
            throw NotPresent(functionName);
        }

        public object[] EvaluateFunction(int numArgsOut, string functionName, params object[] argsIn)
        {
            throw NotPresent(functionName);
        }

        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn)
        {
            throw NotPresent(functionName);
        }

        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            throw NotPresent(functionName);
        }

        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
        {
            throw NotPresent(functionName);
        }

        public void EvaluateFunctionForTypeSafeCall(string functionName, int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
        {
            throw NotPresent(functionName);
        }

        /// <summary>
        /// No figures are ever opened, so there is nothing to wait for.
        /// </summary>
        public void WaitForFiguresToDie()
        {
        }

        private Exception NotPresent(string functionName)
        {
            return new NotSupportedException("Cannot evaluate MATLAB function '" + functionName + "': the MATLAB Runtime and CALIB.ctf (looked for in " + ctfPath + ") are not present here.");
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MATLABSignatureAttribute : Attribute
    {
        public MATLABSignatureAttribute(string functionName, int numArgsIn, int numArgsOut, int hasVarargs)
        {
        }
    }
}
