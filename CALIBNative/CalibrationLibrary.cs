#pragma warning disable 1591

namespace CALIBNative
{
  using System;
  using System.Reflection;
  using System.IO;
  using MathWorks.MATLAB.NET.Arrays;
  using MathWorks.MATLAB.NET.Utility;

  /// <summary>
  /// The CalibrationLibrary class provides a CLS compliant, Object (native) interface to the MATLAB functions
  /// contained in the file:
  /// <newpara></newpara>
  /// CALIB.m
  /// <newpara></newpara>
  /// </summary>
  public class CalibrationLibrary : IDisposable
  {
    #region Constructors

    /// <summary internal= "true">
    /// The static constructor instantiates and initializes the MATLAB Common Runtime instance.
    /// </summary>
    static CalibrationLibrary()
    {
      // The static constructor runs once per AppDomain and catches every exception, so no
      // TypeInitializationException escapes. Any setup failure is stored in ex_ and surfaces later
      // from the instance constructor instead.
      if (MWMCR.MCRAppInitialized)
      {
        try
        {
          Assembly assembly= Assembly.GetExecutingAssembly();

          string ctfFilePath= assembly.Location;

          // The forward slash is searched first, and the backslash only when no forward slash
          // exists at all. A path that mixes both kinds is therefore cut at its last forward
          // slash.
          int lastDelimiter= ctfFilePath.LastIndexOf(@"/");

          if (lastDelimiter == -1)
          {
            lastDelimiter= ctfFilePath.LastIndexOf(@"\");
          }

          // Cuts the path back to the folder that holds the assembly, dropping the separator too.
          // For example, "C:\app\bin\CALIBNative.dll" has its last backslash at index 10 and a
          // length of 26, so Remove(10, 16) leaves "C:\app\bin". If neither separator occurs,
          // lastDelimiter stays -1 and Remove throws, and the catch below stores that as the
          // initialization error.
          ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));

          string ctfFileName = "CALIB.ctf";

          Stream embeddedCtfStream = null;

          String[] resourceStrings = assembly.GetManifestResourceNames();

          foreach (String name in resourceStrings)
          {
              // Contains is used rather than equality because manifest resource names usually
              // carry a namespace prefix before the file name. The first matching resource wins.
              // If none matches, embeddedCtfStream stays null and is passed on as null.
              if (name.Contains(ctfFileName))
              {
                  embeddedCtfStream = assembly.GetManifestResourceStream(name);
                  break;
              }
          }
          // The runtime instance is static and shared by every CalibrationLibrary object. It is
          // assigned last in the try block, so whenever ex_ stays null, mcr is non-null.
          mcr= new MWMCR("",
                         ctfFilePath, embeddedCtfStream, true);
        }
        catch (Exception ex)
        {
          // The original exception is kept as InnerException so the real cause of the startup
          // failure stays visible to callers.
          ex_= new Exception("MWArray assembly failed to be initialized", ex);
        }
      }
      else
      {
        // This is reached only when MWMCR.MCRAppInitialized is false. In that case no runtime is
        // created and mcr stays null.
        ex_= new ApplicationException("MWArray assembly could not be initialized");
      }
    }


    /// <summary>
    /// Constructs a new instance of the CalibrationLibrary class.
    /// </summary>
    public CalibrationLibrary()
    {
      // This rethrows the same stored exception object on every construction attempt, so no
      // instance can exist without a working mcr. Every instance method relies on that and
      // dereferences mcr without a check.
      if(ex_ != null)
      {
        throw ex_;
      }
    }


    #endregion Constructors

    #region Finalize

    /// <summary internal= "true">
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~CalibrationLibrary()
    {
      // The finalizer passes false because other managed objects may already have been finalized
      // when it runs.
      Dispose(false);
    }


    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      Dispose(true);

      // After an explicit Dispose, the finalizer is not needed, so it is suppressed to spare the
      // object an extra collection pass.
      GC.SuppressFinalize(this);
    }


    /// <summary internal= "true">
    /// Internal dispose function
    /// </summary>
    /// <param name="disposing">
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      // The disposed flag makes repeated Dispose calls, or a later finalizer run, no-ops. Nothing
      // here touches the static mcr.
      if (!disposed)
      {
        disposed= true;
      }
    }


    #endregion Finalize

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input interface to the acc_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function acc_calib
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object acc_calib()
    {
      // The function name string must match the name inside the compiled archive character for
      // character, or the call fails at run time.
      return mcr.EvaluateFunction("acc_calib", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the acc_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function acc_calib
    /// </remarks>
    /// <param name="acc">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object acc_calib(object acc)
    {
      // acc has static type object, so C# wraps it in a new one-element params array. Even an
      // object[] passed here reaches the function as a single argument rather than being spread.
      return mcr.EvaluateFunction("acc_calib", acc);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the acc_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function acc_calib
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] acc_calib(int numArgsOut)
    {
      // A call like acc_calib(2) binds to this int overload, not to acc_calib(object acc). To send
      // a number as the input argument, cast it to object first. The returned array holds
      // numArgsOut outputs.
      return mcr.EvaluateFunction(numArgsOut, "acc_calib", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the acc_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function acc_calib
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="acc">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] acc_calib(int numArgsOut, object acc)
    {
      return mcr.EvaluateFunction(numArgsOut, "acc_calib", acc);
    }


    /// <summary>
    /// Provides an interface for the acc_calib function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function acc_calib
    [MATLABSignature("acc_calib", 1, 2, 0)]
    protected void acc_calib(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        // argsOut is passed by ref so the runtime can replace the caller's array with one holding
        // the outputs. This overload is protected and is meant for callers that already hold
        // argument arrays.
        mcr.EvaluateFunctionForTypeSafeCall("acc_calib", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the get_acc_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [Acc_Th_UL Acc_Th_UL_RN]=get_acc_calibcanstant(IMU)
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object get_acc_calibcanstant()
    {
      // This zero-input form passes an empty argument array, so the function runs with no IMU
      // input supplied.
      return mcr.EvaluateFunction("get_acc_calibcanstant", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the get_acc_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [Acc_Th_UL Acc_Th_UL_RN]=get_acc_calibcanstant(IMU)
    /// </remarks>
    /// <param name="imu">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object get_acc_calibcanstant(object imu)
    {
      // The name string must match the compiled function exactly as written here, character for
      // character, or the lookup fails.
      return mcr.EvaluateFunction("get_acc_calibcanstant", imu);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the get_acc_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [Acc_Th_UL Acc_Th_UL_RN]=get_acc_calibcanstant(IMU)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] get_acc_calibcanstant(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "get_acc_calibcanstant", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the get_acc_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [Acc_Th_UL Acc_Th_UL_RN]=get_acc_calibcanstant(IMU)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="imu">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] get_acc_calibcanstant(int numArgsOut, object imu)
    {
      // A numeric first argument selects this numArgsOut overload. The single input goes second.
      return mcr.EvaluateFunction(numArgsOut, "get_acc_calibcanstant", imu);
    }


    /// <summary>
    /// Provides an interface for the get_acc_calibcanstant function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function [Acc_Th_UL Acc_Th_UL_RN]=get_acc_calibcanstant(IMU)
    [MATLABSignature("get_acc_calibcanstant", 1, 2, 0)]
    protected void get_acc_calibcanstant(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        mcr.EvaluateFunctionForTypeSafeCall("get_acc_calibcanstant", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the get_gyr_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [gyr_Th_UL gyr_Th_UL_RN]=get_gyr_calibcanstant(gyr)
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object get_gyr_calibcanstant()
    {
      // This zero-input form passes an empty argument array, so the function runs with no gyr
      // input supplied.
      return mcr.EvaluateFunction("get_gyr_calibcanstant", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the get_gyr_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [gyr_Th_UL gyr_Th_UL_RN]=get_gyr_calibcanstant(gyr)
    /// </remarks>
    /// <param name="gyr">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object get_gyr_calibcanstant(object gyr)
    {
      return mcr.EvaluateFunction("get_gyr_calibcanstant", gyr);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the get_gyr_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [gyr_Th_UL gyr_Th_UL_RN]=get_gyr_calibcanstant(gyr)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] get_gyr_calibcanstant(int numArgsOut)
    {
      // A plain int literal binds here rather than to the object overload. Cast to object to pass
      // it as the gyr input instead.
      return mcr.EvaluateFunction(numArgsOut, "get_gyr_calibcanstant", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the get_gyr_calibcanstant MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [gyr_Th_UL gyr_Th_UL_RN]=get_gyr_calibcanstant(gyr)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="gyr">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] get_gyr_calibcanstant(int numArgsOut, object gyr)
    {
      // The returned array length follows numArgsOut.
      return mcr.EvaluateFunction(numArgsOut, "get_gyr_calibcanstant", gyr);
    }


    /// <summary>
    /// Provides an interface for the get_gyr_calibcanstant function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function [gyr_Th_UL gyr_Th_UL_RN]=get_gyr_calibcanstant(gyr)
    [MATLABSignature("get_gyr_calibcanstant", 1, 2, 0)]
    protected void get_gyr_calibcanstant(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        mcr.EvaluateFunctionForTypeSafeCall("get_gyr_calibcanstant", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the gyr_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function gyr_calib
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object gyr_calib()
    {
      // This zero-input form passes an empty argument array.
      return mcr.EvaluateFunction("gyr_calib", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the gyr_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function gyr_calib
    /// </remarks>
    /// <param name="gyr">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object gyr_calib(object gyr)
    {
      return mcr.EvaluateFunction("gyr_calib", gyr);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the gyr_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function gyr_calib
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] gyr_calib(int numArgsOut)
    {
      // A plain int literal binds here rather than to gyr_calib(object gyr).
      return mcr.EvaluateFunction(numArgsOut, "gyr_calib", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the gyr_calib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function gyr_calib
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="gyr">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] gyr_calib(int numArgsOut, object gyr)
    {
      return mcr.EvaluateFunction(numArgsOut, "gyr_calib", gyr);
    }


    /// <summary>
    /// Provides an interface for the gyr_calib function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function gyr_calib
    [MATLABSignature("gyr_calib", 1, 2, 0)]
    protected void gyr_calib(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        mcr.EvaluateFunctionForTypeSafeCall("gyr_calib", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib()
    {
      // This zero-input form passes an empty argument array, so neither name1 nor name2 is
      // supplied.
      return mcr.EvaluateFunction("imucalib", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <param name="name1">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib(object name1)
    {
      return mcr.EvaluateFunction("imucalib", name1);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <param name="name1">Input argument #1</param>
    /// <param name="name2">Input argument #2</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib(object name1, object name2)
    {
      // Arguments are passed positionally, so name1 and name2 must stay in this order.
      return mcr.EvaluateFunction("imucalib", name1, name2);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib(int numArgsOut)
    {
      // A plain int literal binds here rather than to imucalib(object name1).
      return mcr.EvaluateFunction(numArgsOut, "imucalib", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="name1">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib(int numArgsOut, object name1)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib", name1);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="name1">Input argument #1</param>
    /// <param name="name2">Input argument #2</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib(int numArgsOut, object name1, object name2)
    {
      // The int selects numArgsOut. name1 and name2 follow it in positional order.
      return mcr.EvaluateFunction(numArgsOut, "imucalib", name1, name2);
    }


    /// <summary>
    /// Provides an interface for the imucalib function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function imucalib(name1, name2)
    [MATLABSignature("imucalib", 2, 1, 0)]
    protected void imucalib(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        mcr.EvaluateFunctionForTypeSafeCall("imucalib", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib1()
    {
      // This zero-input form passes an empty argument array.
      return mcr.EvaluateFunction("imucalib1", new object[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <param name="name1">Input argument #1</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib1(object name1)
    {
      return mcr.EvaluateFunction("imucalib1", name1);
    }


    /// <summary>
    /// Provides a single output, 2-input interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <param name="name1">Input argument #1</param>
    /// <param name="name2">Input argument #2</param>
    /// <returns>An empty array that represents the output of the MATLAB function.</returns>
    public object imucalib1(object name1, object name2)
    {
      // Arguments are passed positionally, so name1 and name2 must stay in this order.
      return mcr.EvaluateFunction("imucalib1", name1, name2);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib1(int numArgsOut)
    {
      // A plain int literal binds here rather than to imucalib1(object name1).
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", new object[]{});
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="name1">Input argument #1</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib1(int numArgsOut, object name1)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", name1);
    }


    /// <summary>
    /// Provides a variable count input, variable count output
    /// interface to the imucalib1 MATLAB function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    /// </remarks>
    /// <param name="numArgsOut">The number of outputs to return</param>
    /// <param name="name1">Input argument #1</param>
    /// <param name="name2">Input argument #2</param>
    /// <returns>Array of variable length containing the
    /// output returned by the MATLAB function.</returns>
    ///
    public object[] imucalib1(int numArgsOut, object name1, object name2)
    {
      // The int selects numArgsOut. name1 and name2 follow it in positional order.
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", name1, name2);
    }


    /// <summary>
    /// Provides an interface for the imucalib1 function in which the input and output
    /// arguments are specified as an array of MATLAB.NET arrays.
    /// This interface uses MATLAB's variable argument interface (varargin and varargout)
    /// </summary>
    /// <param name="numArgsOut">The desired number of arguments to be returned by the function.</param>
    /// <param name="argsOut">Array of MATLAB.NET arrays that represents the outputs of the MATLAB function.</param>
    /// <param name="argsIn">Array of MATLAB.NET arrays that represents the inputs to the MATLAB function.</param>
    /// <param name="varArgsIn">Array of MATLAB.NET arrays that represents the variable
    /// input arguments to the MATLAB function.</param>
    /// M-Documentation:
    /// function imucalib1(name1, name2)
    [MATLABSignature("imucalib1", 2, 1, 0)]
    protected void imucalib1(int numArgsOut, ref object[] argsOut, object[] argsIn, params object[] varArgsIn)
    {
        mcr.EvaluateFunctionForTypeSafeCall("imucalib1", numArgsOut, ref argsOut, argsIn, varArgsIn);
    }


    /// <summary>
    /// This method will cause a MATLAB figure window to behave as a modal dialog box.
    /// The method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    /// <remarks>
    /// An example of when this method is needed is:
    /// <newpara></newpara>
    /// 1) Load a figure, which is based on a MATLAB GUI .m file, from a .NET assembly.
    /// <newpara></newpara>
    /// 2) Register a callback for a menu item that displays another figure ("figure B").
    /// <newpara></newpara>
    /// 3) From the menu item callback, load and display figure B.
    /// <newpara></newpara>
    /// 4) Call the doModalDialogBox function to cause the original figure to be blocked
    /// while figure B is displayed.
    /// <newpara></newpara>
    /// Another technique for creating modal dialog boxes is to disable a figure's
    /// window after creating child windows.
    /// </remarks>
    public void WaitForFiguresToDie()
    {
      // This blocks the calling thread until every figure window of the shared runtime has been
      // closed. Calling it from a UI thread stalls that thread for the whole wait.
      mcr.WaitForFiguresToDie();
    }



    #endregion Methods

    #region Class Members

    /// <summary>
    /// This is shared across all instances and is never reset here, so disposing one instance
    /// leaves the runtime in use for the others.
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary>
    /// This is written at most once, by the static constructor, and read by every instance
    /// constructor.
    /// </summary>
    private static Exception ex_= null;

    /// <summary>
    /// This flag is kept per instance, unlike mcr and ex_, which are static.
    /// </summary>
    private bool disposed= false;

    #endregion Class Members
  }
}

#pragma warning restore 1591
