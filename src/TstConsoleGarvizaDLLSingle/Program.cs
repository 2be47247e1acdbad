/*
 * Runs the test form as a modal dialog; the program exits once it closes.
 */
namespace Garviza.Communication
{
    class Program
    {
        static void Main(string[] args)
        {
            var tstForm = new Test.TstGarvizaDLL_Single();
            tstForm.ShowDialog();
        }
    }
}
