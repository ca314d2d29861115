using System;
using System.Reflection;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace CALIB
{
  /// <summary>
  /// The ImuCalibration class provides a CLS compliant, MWArray interface to the MATLAB
  /// functions contained in the files:
  /// <newpara></newpara>
  /// acc_calib.m
  /// <newpara></newpara>
  /// gyr_calib.m
  /// <newpara></newpara>
  /// get_gyr_calibcanstant.m
  /// <newpara></newpara>
  /// get_acc_calibcanstant.m
  /// <newpara></newpara>
  /// imucalib.m
  /// <newpara></newpara>
  /// imucalib1.m
  /// </summary>
  public class ImuCalibration : IDisposable
  {
    #region Constructors

    /// <summary internal= "true">
    /// The static constructor instantiates and initializes the MATLAB Compiler Runtime
    /// instance.
    /// </summary>
    static ImuCalibration()
    {
      // The runtime is created here at most once per application domain, because a static
      // constructor runs only once before the class is first used. If the application-level
      // runtime is not initialized, nothing else is tried: mcr stays null and the stored exception
      // makes every later construction fail.
      if (MWMCR.MCRAppInitialized)
      {
        try
        {
          Assembly assembly= Assembly.GetExecutingAssembly();

          string ctfFilePath= assembly.Location;

          // Forward slashes are tried before backslashes, so a path that mixes both is cut at the
          // last forward slash, not at whichever separator comes last.
          int lastDelimiter= ctfFilePath.LastIndexOf(@"/");

		  if (lastDelimiter == -1)
		  {
			  lastDelimiter= ctfFilePath.LastIndexOf(@"\");
		  }			

          // This strips the file name and its separator, leaving the assembly's directory with no
          // trailing separator. For example, "C:\app\CALIB.dll" gives "C:\app". With neither
          // separator present, lastDelimiter is -1 and Remove throws ArgumentOutOfRangeException,
          // which the catch below turns into the stored exception.
          ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));

          string ctfFileName = "CALIB.ctf";

          Stream embeddedCtfStream = null;

          String[] resourceStrings = assembly.GetManifestResourceNames();

          foreach (String resourceName in resourceStrings)
          {
            // Resource names carry a namespace prefix, so this matches by substring rather than
            // equality. The first matching name wins. If no resource matches, the stream stays
            // null and is passed on as null.
            if (resourceName.Contains(ctfFileName))
            {
              embeddedCtfStream = assembly.GetManifestResourceStream(resourceName);
              break;
            }
          }
          // Every instance shares this single runtime. Disposing an instance never touches it.
          mcr= new MWMCR("",
                         ctfFilePath, embeddedCtfStream, true);
        }
        catch(Exception ex)
        {
          // Any failure above is caught here, including a path with neither delimiter. The message
          // is wrapped with the cause kept as the inner exception, and the throw is deferred to
          // the instance constructor. Exceptions escaping a static constructor would instead
          // surface as a type initialization failure and make the type unusable.
          ex_ = new Exception("MWArray assembly failed to be initialized", ex);
        }
      }
      else
      {
        ex_ = new ApplicationException("MWArray assembly could not be initialized");
      }
    }


    /// <summary>
    /// Constructs a new instance of the ImuCalibration class.
    /// </summary>
    public ImuCalibration()
    {
      if(ex_ != null)
      {
        // The stored exception object is thrown on every construction attempt, so no instance can
        // exist while the runtime is missing. Each throw rewrites its stack trace; the original
        // cause survives only as the inner exception from the catch below.
        throw ex_;
      }
    }
    #endregion Constructors

    #region Finalize

    /// <summary internal= "true">
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~ImuCalibration()
    {
      // Runs only when Dispose was never called, with false so that managed objects, which may
      // already be finalized, are left alone.
      Dispose(false);
    }
    #endregion Finalize

    #region IDisposable Members

    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      Dispose(true);

      // Once Dispose has run, the finalizer is suppressed so the object does not pass through
      // Dispose a second time from the garbage collector.
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members

    #region Protected Members

    /// <summary internal= "true">
    /// In the derived class, allows for the freeing of managed resources;
    /// in the base class, frees the unmanaged resources.
    /// </summary>
    /// <param name = "disposing">If true, called by Dispose(); If false, called by destructor.</param>
    protected virtual void Dispose(bool disposing)
    {
      // The flag makes repeated Dispose calls do nothing further. Derived classes overriding this
      // should keep the same guard.
      if(! disposed)
      {
        disposed= true;
      }
    }
    #endregion Protected Members

    #region Private Members

    /// <summary internal= "true">
    /// MATLAB Compiler Runtime (MCR) shared by all instances of this class
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary internal= "true">
    /// Initialization exception thrown by static constructor.
    /// </summary>
    private static Exception ex_= null;

    /// <summary internal= "true">
    /// Indicates whether the object has been disposed.
    /// </summary>
    private bool disposed;
    #endregion Private Members

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the acc_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray acc_calib()
    {
      // The empty array selects the params overload with zero inputs. The function runs with no
      // arguments and only its first output is returned.
      return mcr.EvaluateFunction("acc_calib", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the acc_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray acc_calib(MWArray acc)
    {
      // The name string must match the packaged function exactly, spelling included, since the
      // runtime looks functions up by this name.
      return mcr.EvaluateFunction("acc_calib", acc);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the acc_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] acc_calib(int numArgsOut)
    {
      // The same zero-input call, but numArgsOut sets how many outputs the function is asked to
      // produce.
      return mcr.EvaluateFunction(numArgsOut, "acc_calib", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the acc_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "acc">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] acc_calib(int numArgsOut, MWArray acc)
    {
      return mcr.EvaluateFunction(numArgsOut, "acc_calib", acc);
    }


    /// <summary>
    /// Provides an interface for the acc_calib function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void acc_calib(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // Inputs are passed as one array, so any number of arguments fits in this form. The runtime
      // fills argsOut through the reference.
      mcr.EvaluateFunction("acc_calib", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the
    /// get_acc_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray get_acc_calibcanstant()
    {
      return mcr.EvaluateFunction("get_acc_calibcanstant", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the
    /// get_acc_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray get_acc_calibcanstant(MWArray imu)
    {
      // The "calibcanstant" spelling is part of the packaged function name. Correcting it here
      // alone would break the lookup.
      return mcr.EvaluateFunction("get_acc_calibcanstant", imu);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the
    /// get_acc_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] get_acc_calibcanstant(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "get_acc_calibcanstant", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the
    /// get_acc_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "imu">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] get_acc_calibcanstant(int numArgsOut, MWArray imu)
    {
      return mcr.EvaluateFunction(numArgsOut, "get_acc_calibcanstant", imu);
    }


    /// <summary>
    /// Provides an interface for the get_acc_calibcanstant function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void get_acc_calibcanstant(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // Same array form as for acc_calib. Whatever argsOut held on entry is replaced by the
      // reference the runtime sets.
      mcr.EvaluateFunction("get_acc_calibcanstant", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the
    /// get_gyr_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray get_gyr_calibcanstant()
    {
      return mcr.EvaluateFunction("get_gyr_calibcanstant", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the
    /// get_gyr_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray get_gyr_calibcanstant(MWArray gyr)
    {
      // Single-output form: any further outputs the function produces are not returned to the
      // caller.
      return mcr.EvaluateFunction("get_gyr_calibcanstant", gyr);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the
    /// get_gyr_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] get_gyr_calibcanstant(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "get_gyr_calibcanstant", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the
    /// get_gyr_calibcanstant MATLAB function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "gyr">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] get_gyr_calibcanstant(int numArgsOut, MWArray gyr)
    {
      // numArgsOut is forwarded unchanged. Asking for more outputs than the function defines is
      // left to the runtime to reject.
      return mcr.EvaluateFunction(numArgsOut, "get_gyr_calibcanstant", gyr);
    }


    /// <summary>
    /// Provides an interface for the get_gyr_calibcanstant function in which the
    /// input and output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void get_gyr_calibcanstant(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("get_gyr_calibcanstant", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the gyr_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray gyr_calib()
    {
      return mcr.EvaluateFunction("gyr_calib", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the gyr_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray gyr_calib(MWArray gyr)
    {
      // Only the first output is returned. Use the numArgsOut overloads to get the rest.
      return mcr.EvaluateFunction("gyr_calib", gyr);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the gyr_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] gyr_calib(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "gyr_calib", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the gyr_calib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "gyr">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] gyr_calib(int numArgsOut, MWArray gyr)
    {
      return mcr.EvaluateFunction(numArgsOut, "gyr_calib", gyr);
    }


    /// <summary>
    /// Provides an interface for the gyr_calib function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void gyr_calib(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      mcr.EvaluateFunction("gyr_calib", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib()
    {
      return mcr.EvaluateFunction("imucalib", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib(MWArray name1)
    {
      return mcr.EvaluateFunction("imucalib", name1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArrayinterface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib(MWArray name1, MWArray name2)
    {
      // The two inputs are passed in order as the function's first and second arguments.
      return mcr.EvaluateFunction("imucalib", name1, name2);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "name1">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib(int numArgsOut, MWArray name1)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib", name1);
    }

    /// <summary>
    /// Provides the standard 2-input MWArray interface to the imucalib MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "name1">Input argument #1</param>
    /// <param name = "name2">Input argument #2</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib(int numArgsOut, MWArray name1, MWArray name2)
    {
      // Two inputs with a caller-chosen output count. This is the widest fixed-arity form; more
      // inputs need the array form below.
      return mcr.EvaluateFunction(numArgsOut, "imucalib", name1, name2);
    }


    /// <summary>
    /// Provides an interface for the imucalib function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void imucalib(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // The array form is the only overload here that can pass more than two inputs to imucalib.
      mcr.EvaluateFunction("imucalib", numArgsOut, ref argsOut, argsIn);
    }

    /// <summary>
    /// Provides a single output, 0-input MWArrayinterface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib1()
    {
      return mcr.EvaluateFunction("imucalib1", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input MWArrayinterface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib1(MWArray name1)
    {
      return mcr.EvaluateFunction("imucalib1", name1);
    }


    /// <summary>
    /// Provides a single output, 2-input MWArrayinterface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <returns>An MWArray containing the first output argument.</returns>
    ///
    public MWArray imucalib1(MWArray name1, MWArray name2)
    {
      // Same argument order as the two-input imucalib overload, but the lookup is by the separate
      // name "imucalib1".
      return mcr.EvaluateFunction("imucalib1", name1, name2);
    }


    /// <summary>
    /// Provides the standard 0-input MWArray interface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    ///
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib1(int numArgsOut)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", new MWArray[]{});
    }

    /// <summary>
    /// Provides the standard 1-input MWArray interface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "name1">Input argument #1</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib1(int numArgsOut, MWArray name1)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", name1);
    }

    /// <summary>
    /// Provides the standard 2-input MWArray interface to the imucalib1 MATLAB
    /// function.
    /// </summary>
    ///
    /// <param name = "numArgsOut">The number of output arguments to return.</param>
    /// <param name = "name1">Input argument #1</param>
    /// <param name = "name2">Input argument #2</param>
    /// <returns>An Array of length "numArgsOut" containing the output
    /// arguments.</returns>
    ///
    public MWArray[] imucalib1(int numArgsOut, MWArray name1, MWArray name2)
    {
      return mcr.EvaluateFunction(numArgsOut, "imucalib1", name1, name2);
    }


    /// <summary>
    /// Provides an interface for the imucalib1 function in which the input and
    /// output arguments are specified as an array of MWArrays.
    /// <para>
    /// This method will allocate and return by reference the output argument
    /// array.</para>
    /// </summary>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="argsOut">Array of MWArray output arguments.</param>
    /// <param name="argsIn">Array of MWArray input arguments.</param>
    ///
    public void imucalib1(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // As with imucalib, this array form is the route for any argument count outside the fixed
      // overloads.
      mcr.EvaluateFunction("imucalib1", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// This method will cause a MATLAB figure window to behave as a modal dialog box.
    /// The method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    /// <remarks>
    /// An example of when this method is needed is when a MATLAB figure is used to
    /// display data to the user prior to returning to the main application window.
    /// </remarks>
    public void WaitForFiguresToDie()
    {
      // Blocks the calling thread until every figure window opened by this component is closed. On
      // a UI thread, the window stops responding for that time.
      mcr.WaitForFiguresToDie();
    }

    #endregion Methods
  }
}
