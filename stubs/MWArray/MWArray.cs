// Stand-in for MathWorks.MATLAB.NET.Arrays.MWArray: an argument or result of a MATLAB function.
// It carries no data here, since no MATLAB Runtime runs on this machine.
namespace MathWorks.MATLAB.NET.Arrays
{
    public class MWArray
    {
    }
}
