/*
 * Plain data holder with one public Text string and no behavior.
 */
namespace PelvaTix
{
    public class Company
    {
        public string Text;

        public Company()
        {
        }
    }
}
