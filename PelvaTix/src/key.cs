/*
 * Pairs a WPF keyboard key with an integer MoveTo value.
 */
namespace PelvaTix
{
    public class Key
    {
        public System.Windows.Input.Key KeyPress;
        public int MoveTo;

        public Key()
        {
        }
    }
}
