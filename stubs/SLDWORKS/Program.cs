// Stand-in for the SolidWorks process (SolidWorks is a CAD system, not rebuilt here): a program
// named SLDWORKS that only waits until it is ended.
using System.Threading;

namespace SLDWORKS
{
    public static class Program
    {
        public static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
