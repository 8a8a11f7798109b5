/*
 * Plain data holder pairing a Family string with a Text string, with no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelvaTix
{
    public class Message
    {
        public string Family;
        public string Text;

        public Message() {


        }
    }
}
