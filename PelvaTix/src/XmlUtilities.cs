/*
 * Reads the show's XML resource files and turns their elements into runtime objects: sprites with
 * their behaviors and styles, timeline actions, key bindings, messages and a company list. Results
 * are either put into a Stage or returned as lists. LoadSprites walks the top-level Sprite
 * elements and builds GroupSprite containers itself. It hands every other element to CreateSprite,
 * which picks a per-type builder from the Type attribute; each builder then attaches behaviors and
 * styles through CreateSpriteBehavior and CreateSpriteStyle. GetCompanies fetches a token over
 * HTTP, queries a briefing service and rewrites Companies.xml and Companies.csv, which
 * LoadCompanies later reads into the stage.
 */
using PelvaTix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace PelvaTix
{
    /// <summary>
    /// Stateless static helpers; every method opens its own file or takes its input as a parameter,
    /// so they can be called in any order. Any attribute read through .Value that is missing from
    /// its element raises a NullReferenceException, because XElement.Attribute returns null for an
    /// absent name.
    /// </summary>
    class XMLUtilities
    {
        private static int iLineCount = 0;
        #region XMLSpriteCreation

        /// <summary>
        /// Loads Resources/stage.xml, a path relative to the working directory. Only Sprite
        /// elements inside a Sprites element directly under the root are read. A Sprite whose Type
        /// is GroupSprite becomes a container whose own Sprites/Sprite children are built as
        /// leaves. Any other Type is built directly by CreateSprite, so a GroupSprite nested inside
        /// a group is not expanded.
        /// </summary>
        public static void LoadSprites(Stage stage, Canvas canvas)
        {
            String dataPath = "Resources/stage.xml";

            var spriteList = new List<Sprite>();
            XElement stageXML = XElement.Load(dataPath);
            // The query runs in two steps, first the root's Sprites sections and then their Sprite
            // children, so several Sprites sections are all read in document order.
            var xmlSprites = from sprite in stageXML.Elements("Sprites") select sprite;
            var xmlGroupedSprites = from sprite in xmlSprites.Elements("Sprite") select sprite;
            foreach (XElement xmlSprite in xmlGroupedSprites)
            {
                if (xmlSprite.Attribute("Type").Value == "GroupSprite")
                {
                    // ZIndex is optional for a group and defaults to 0; when present it must be an
                    // integer or int.Parse throws.
                    int groupZIndex = 0;
                    if (xmlSprite.Attribute("ZIndex") != null)
                    {
                        groupZIndex = int.Parse(xmlSprite.Attribute("ZIndex").Value);
                    }
                    GroupSprite gSprite = new GroupSprite(xmlSprite.Attribute("ID").Value, stage, groupZIndex);
                    // Children come only from the group's own Sprites element, not from the
                    // root-level list.
                    var xmlGroupSprites = from childsprite in xmlSprite.Elements("Sprites") select childsprite;
                    var xmlGroupChildSprites = from childsprite in xmlGroupSprites.Elements("Sprite") select childsprite;
                    foreach (XElement xmlGroupChildSprite in xmlGroupChildSprites)
                    {
                        var newSprite = CreateSprite(xmlGroupChildSprite, stage);
                        // The back-reference to the group is set before the child joins the
                        // group's list, so the child is never in the list without its parent.
                        newSprite.Parent = gSprite;
                        gSprite.Sprites.Add(newSprite);
                    }
                    // Unlike leaf sprites at the top level, which go straight into stage.Sprites,
                    // the finished group is registered through stage.AddSprite.
                    stage.AddSprite(gSprite);
                }
                else
                {
                    stage.Sprites.Add(XMLUtilities.CreateSprite(xmlSprite, stage));
                }
            }
        }

        /// <summary>
        /// Picks a builder by exact, case-sensitive comparison of the Type attribute against five
        /// names. The names differ, so at most one branch runs. A Type outside the five, including
        /// GroupSprite, leaves the result null.
        /// </summary>
        public static Sprite CreateSprite(XElement xmlSprite, Stage stage)
        {
            Sprite newSprite = null;

            if (xmlSprite.Attribute("Type").Value == "PathSprite")
            {
                newSprite = PathSpritefromXML(xmlSprite, stage);
            }
            if (xmlSprite.Attribute("Type").Value == "AudioSprite")
            {
                newSprite = AudioSpritefromXML(xmlSprite, stage);
            }
            if (xmlSprite.Attribute("Type").Value == "TextSprite")
            {
                newSprite = TextSpritefromXML(xmlSprite, stage);
            }
            if (xmlSprite.Attribute("Type").Value == "ClockSprite")
            {
                newSprite = ClockSpritefromXML(xmlSprite, stage);
            }
            if (xmlSprite.Attribute("Type").Value == "ImageSprite")
            {
                newSprite = ImageSpritefromXML(xmlSprite, stage);
            }

            return newSprite;
        }

        /// <summary>
        /// First gathers every Arguments/Argument element into a Name-to-Value dictionary, then
        /// chooses the behavior class from the Type attribute and passes it the ID, the owning
        /// sprite and that dictionary. Both Name and Value are required on each Argument. A
        /// repeated Name throws ArgumentException from Dictionary.Add. A Type that matches none of
        /// the names returns null.
        /// </summary>
        private static SpriteBehavior CreateSpriteBehavior(XElement xmlBehavior, Sprite sprite)
        {
            Dictionary<string, string> Arguments = new Dictionary<string, string>();
            var xmlBehaviorArgs = from value in xmlBehavior.Elements("Arguments") select value;
            var xmlBehaviorParams = from value in xmlBehaviorArgs.Elements("Argument") select value;
            foreach (XElement xmlParam in xmlBehaviorParams)
            {
                Arguments.Add(xmlParam.Attribute("Name").Value, xmlParam.Attribute("Value").Value);
            }
            // Default builds a plain SpriteBehavior through an object initializer, so the
            // Arguments collected above are not passed to it.
            if (xmlBehavior.Attribute("Type").Value == "Default")
            {
                return new SpriteBehavior() { ID = xmlBehavior.Attribute("ID").Value, Sprite = sprite };
            }
            else if (xmlBehavior.Attribute("Type").Value == "ForegroundStringBehavior")
            {
                return new ForegroundStringBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "StandingStringBehavior")
            {
                return new StandingStringBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "BezTweenStringBehavior")
            {
                return new BezTweenStringBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "TravelingStringBehavior")
            {
                return new TravelingStringBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "MouseStringBehavior")
            {
                return new MouseStringBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "RibbonBehavior")
            {
                return new RibbonBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "PathArrowBehavior")
            {
                return new PathArrowBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "TweenArrowBehavior")
            {
                return new TweenArrowBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "WaveBehavior")
            {
                return new WaveBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "WaveArrowBehavior")
            {
                return new WaveArrowBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "TickBehavior")
            {
                return new TickBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "RadialBehavior")
            {
                return new RadialBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "GeoCircleBehavior")
            {
                return new GeoCircleBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "GeoLineBehavior")
            {
                return new GeoLineBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "KinectTitleBoxBehavior")
            {
                return new KinectTitleBoxBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "WipeBehavior")
            {
                return new WipeBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "MoveBehavior")
            {
                return new MoveBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "FadeBehavior")
            {
                return new FadeBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "SegmentArrowBehavior")
            {
                return new SegmentArrowBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "RandomTextBehavior")
            {
                return new RandomTextBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }
            else if (xmlBehavior.Attribute("Type").Value == "CompanyTextBehavior")
            {
                return new CompanyTextBehavior(xmlBehavior.Attribute("ID").Value, sprite, Arguments);
            }

            return null;
            
        }

        /// <summary>
        /// Same Name/Value collection as for behaviors, but from Properties/Property elements; a
        /// repeated property Name throws ArgumentException, and the ID attribute is required.
        /// </summary>
        private static SpriteStyle CreateSpriteStyle(XElement xmlStyle, Sprite sprite)
        {
            Dictionary<string, string> Properties = new Dictionary<string, string>();
            var xmlStyleProperties = from property in xmlStyle.Elements("Properties") select property;
            var xmlStyleProperty = from property in xmlStyleProperties.Elements("Property") select property;
            foreach (XElement xmlProperty in xmlStyleProperty)
            {
                Properties.Add(xmlProperty.Attribute("Name").Value, xmlProperty.Attribute("Value").Value);
            }
            return new SpriteStyle(xmlStyle.Attribute("ID").Value, sprite, Properties);
        }

        public static Dictionary<string, string> CreateValuesList(XElement xmlValues)
        {
            Dictionary<string, string> Values = new Dictionary<string, string>();

            return Values;
        }

        /// <summary>
        /// A path sprite is built from its ID alone. Everything else comes from its SpriteBehaviors
        /// and SpriteStyles sections, which are read in document order.
        /// </summary>
        private static PathSprite PathSpritefromXML(XElement sprite, Stage stage)
        {
            PathSprite newSprite = new PathSprite(sprite.Attribute("ID").Value, stage);
            var xmlSpriteBehaviors = from behavior in sprite.Elements("SpriteBehaviors") select behavior;
            var xmlSpriteBehavior = from behavior in xmlSpriteBehaviors.Elements("SpriteBehavior") select behavior;
            foreach (XElement xmlBehavior in xmlSpriteBehavior)
            {
                var newBehavior = CreateSpriteBehavior(xmlBehavior, newSprite);
                // Behaviors are keyed by the behavior's ID, which is read from the object
                // CreateSpriteBehavior returned.
                newSprite.Behaviors.Add(newBehavior.ID, newBehavior);
                // The count is 1 only right after the first add, so the first behavior in the XML
                // becomes the current one and later ones are only stored. With two behaviors A
                // then B, the count is 1 after A (current = A) and 2 after B (current stays A).
                if (newSprite.Behaviors.Count == 1) newSprite.CurrentBehavior = newBehavior;
            }

            var xmlSpriteStyles = from style in sprite.Elements("SpriteStyles") select style;
            var xmlSpriteStyle = from style in xmlSpriteStyles.Elements("SpriteStyle") select style;
            foreach (XElement xmlStyle in xmlSpriteStyle)
            {
                var newStyle = CreateSpriteStyle (xmlStyle, newSprite);
                newSprite.Styles.Add(newStyle.ID, newStyle);
                // Same first-wins rule for styles: the first SpriteStyle listed is current until
                // something else changes it.
                if (newSprite.Styles.Count == 1) newSprite.CurrentStyle = newStyle;
            }

            return newSprite;
        }

        /// <summary>
        /// Audio sprites carry no behaviors or styles. KinectZone is optional and defaults to -1.
        /// Loop is optional and defaults to false; bool.Parse accepts "true" or "false" in any
        /// letter case. ID and Path are required.
        /// </summary>
        private static AudioSprite AudioSpritefromXML(XElement sprite, Stage stage)
        {
            int kinectZone = -1;
            if (sprite.Attribute("KinectZone") != null)
            {
                kinectZone = int.Parse(sprite.Attribute("KinectZone").Value);
            }
            bool loop = false;
            if (sprite.Attribute("Loop") != null) 
            {
                loop = bool.Parse(sprite.Attribute("Loop").Value);
            }

            AudioSprite newSprite = new AudioSprite(sprite.Attribute("ID").Value, sprite.Attribute("Path").Value, loop, kinectZone, stage);

            return newSprite;
        }

        /// <summary>
        /// Required attributes are Top, Left, FontName, BlockWidth, BlockHeight, FontSize, Color
        /// and Text. Opacity defaults to 1.0, LineHeight to 0 and TextAlign to "Left". Numbers go
        /// through double.Parse with the current culture, so the decimal separator in the file must
        /// match the machine's settings. Note that Top is passed before Left.
        /// </summary>
        private static TextSprite TextSpritefromXML(XElement sprite, Stage stage)
        {
            TextSprite newSprite = new TextSprite(sprite.Attribute("ID").Value, stage, 
                double.Parse(sprite.Attribute("Top").Value), double.Parse(sprite.Attribute("Left").Value),
                sprite.Attribute("FontName").Value, 
                double.Parse(sprite.Attribute("BlockWidth").Value), double.Parse(sprite.Attribute("BlockHeight").Value), 
                double.Parse(sprite.Attribute("FontSize").Value), 
                XMLUtilities.GetColorfromString(sprite.Attribute("Color").Value), 
                sprite.Attribute("Text").Value, 
                (sprite.Attribute("Opacity") != null ? double.Parse(sprite.Attribute("Opacity").Value) : 1.0),
                (sprite.Attribute("LineHeight") != null ? double.Parse(sprite.Attribute("LineHeight").Value) : 0),
                (sprite.Attribute("TextAlign") != null ? sprite.Attribute("TextAlign").Value : "Left")
                 );

            var xmlSpriteBehaviors = from behavior in sprite.Elements("SpriteBehaviors") select behavior;
            if (xmlSpriteBehaviors != null)
            {
                var xmlSpriteBehavior = from behavior in xmlSpriteBehaviors.Elements("SpriteBehavior") select behavior;
                foreach (XElement xmlBehavior in xmlSpriteBehavior)
                {
                    // Same first-behavior-becomes-current rule as for path sprites.
                    var newBehavior = CreateSpriteBehavior(xmlBehavior, newSprite);
                    newSprite.Behaviors.Add(newBehavior.ID, newBehavior);
                    if (newSprite.Behaviors.Count == 1) newSprite.CurrentBehavior = newBehavior;
                }
            }
            var xmlSpriteStyles = from style in sprite.Elements("SpriteStyles") select style;
            if (xmlSpriteStyles != null) 
            {
                var xmlSpriteStyle = from style in xmlSpriteStyles.Elements("SpriteStyle") select style;
                if (xmlSpriteStyle != null) 
                {
                    foreach (XElement xmlStyle in xmlSpriteStyle)
                    {
                        // Same first-style-becomes-current rule as for path sprites.
                        var newStyle = CreateSpriteStyle (xmlStyle, newSprite);
                        newSprite.Styles.Add(newStyle.ID, newStyle);
                        if (newSprite.Styles.Count == 1) newSprite.CurrentStyle = newStyle;
                    }
                }
            }

            return newSprite;
        }

        /// <summary>
        /// Like a text sprite, but DateFormat replaces Text, and there are no LineHeight or
        /// TextAlign attributes. Opacity is optional and defaults to 1.0; the other attributes are
        /// required.
        /// </summary>
        private static ClockSprite ClockSpritefromXML(XElement sprite, Stage stage)
        {
            ClockSprite newSprite = new ClockSprite(sprite.Attribute("ID").Value, stage, 
                double.Parse(sprite.Attribute("Top").Value), double.Parse(sprite.Attribute("Left").Value),
                sprite.Attribute("FontName").Value, 
                double.Parse(sprite.Attribute("BlockWidth").Value), double.Parse(sprite.Attribute("BlockHeight").Value), 
                double.Parse(sprite.Attribute("FontSize").Value), 
                XMLUtilities.GetColorfromString(sprite.Attribute("Color").Value), 
                sprite.Attribute("DateFormat").Value,
                (sprite.Attribute("Opacity") != null ? double.Parse(sprite.Attribute("Opacity").Value) : 1.0)
                );

            var xmlSpriteBehaviors = from behavior in sprite.Elements("SpriteBehaviors") select behavior;
            var xmlSpriteBehavior = from behavior in xmlSpriteBehaviors.Elements("SpriteBehavior") select behavior;
            foreach (XElement xmlBehavior in xmlSpriteBehavior)
            {
                var newBehavior = CreateSpriteBehavior(xmlBehavior, newSprite);
                newSprite.Behaviors.Add(newBehavior.ID, newBehavior);
                if (newSprite.Behaviors.Count == 1) newSprite.CurrentBehavior = newBehavior;
            }

            var xmlSpriteStyles = from style in sprite.Elements("SpriteStyles") select style;
            var xmlSpriteStyle = from style in xmlSpriteStyles.Elements("SpriteStyle") select style;
            foreach (XElement xmlStyle in xmlSpriteStyle)
            {
                var newStyle = CreateSpriteStyle (xmlStyle, newSprite);
                newSprite.Styles.Add(newStyle.ID, newStyle);
                if (newSprite.Styles.Count == 1) newSprite.CurrentStyle = newStyle;
            }

            return newSprite;
        }

        /// <summary>
        /// Top and Left are optional and default to 0, so an image without them sits at the origin.
        /// ID, Path, Width and Height are required.
        /// </summary>
        private static ImageSprite ImageSpritefromXML(XElement sprite, Stage stage)
        {
            double top = 0;
            double left = 0;
            if (sprite.Attribute("Top") != null)
            {
                top = double.Parse(sprite.Attribute("Top").Value);
            }
            if (sprite.Attribute("Left") != null)
            {
                left = double.Parse(sprite.Attribute("Left").Value);
            }
            ImageSprite newSprite = new ImageSprite(sprite.Attribute("ID").Value,  
                stage,
                sprite.Attribute("Path").Value, 
                double.Parse(sprite.Attribute("Width").Value), double.Parse(sprite.Attribute("Height").Value), 
                top, left);

            var xmlSpriteBehaviors = from behavior in sprite.Elements("SpriteBehaviors") select behavior;
            var xmlSpriteBehavior = from behavior in xmlSpriteBehaviors.Elements("SpriteBehavior") select behavior;
            foreach (XElement xmlBehavior in xmlSpriteBehavior)
            {
                // Same first-behavior-becomes-current rule as the other builders.
                var newBehavior = CreateSpriteBehavior(xmlBehavior, newSprite);
                newSprite.Behaviors.Add(newBehavior.ID, newBehavior);
                if (newSprite.Behaviors.Count == 1) newSprite.CurrentBehavior = newBehavior;
            }

            var xmlSpriteStyles = from style in sprite.Elements("SpriteStyles") select style;
            var xmlSpriteStyle = from style in xmlSpriteStyles.Elements("SpriteStyle") select style;
            foreach (XElement xmlStyle in xmlSpriteStyle)
            {
                // Same first-style-becomes-current rule as the other builders.
                var newStyle = CreateSpriteStyle (xmlStyle, newSprite);
                newSprite.Styles.Add(newStyle.ID, newStyle);
                if (newSprite.Styles.Count == 1) newSprite.CurrentStyle = newStyle;
            }

            return newSprite;
        }
        #endregion

        #region Timeline
        /// <summary>
        /// Reads each TimelineAction element directly under the root of Resources/Timeline.xml into
        /// a TimelineAction. The list keeps document order, and nothing here sorts by TimeTick.
        /// Each action gets a fresh Arguments dictionary, so argument names may repeat across
        /// actions but not within one.
        /// </summary>
        public static List<TimelineAction> LoadTimelineActions()
        {
            String dataPath = "Resources/Timeline.xml";

            var actionsList = new List<TimelineAction>();

            XElement actionsXML = XElement.Load(dataPath);
            var xmlActions = from a in actionsXML.Elements("TimelineAction") select a;
            foreach (XElement xmlAction in xmlActions)
            {
                Dictionary<string, string> Arguments = new Dictionary<string, string>();

                var xmlActionArgs = from value in xmlAction.Elements("Arguments") select value;
                var xmlActionParams = from value in xmlActionArgs.Elements("Argument") select value;
                foreach (XElement xmlParam in xmlActionParams)
                {
                    Arguments.Add(xmlParam.Attribute("Name").Value, xmlParam.Attribute("Value").Value);
                }
                // Actions without TargetSprite get an empty string, not null.
                String targetSprite = "";
                if (xmlAction.Attribute("TargetSprite") != null) 
                {
                    targetSprite = xmlAction.Attribute("TargetSprite").Value;
                }
                // TimeTick is required and parsed with the current culture.
                double actionTimeTick = double.Parse (xmlAction.Attribute("TimeTick").Value);
                // Action names are matched case-insensitively; an unknown name becomes Stop
                // instead of failing.
                TimelineAction.Actions action = XMLUtilities.GetActionfromString(xmlAction.Attribute("Action").Value);
                TimelineAction newAction = new TimelineAction(actionTimeTick, targetSprite, action, Arguments);

                actionsList.Add(newAction);
            }
            return actionsList;
        }
        #endregion

        #region Keys

        /// <summary>
        /// Adds one binding per Key element of Resources/Keys.xml to stage.Keys, appending to
        /// whatever the list already holds. Button is required and goes through GetKeyfromString;
        /// MoveTo is a required integer.
        /// </summary>
        public static void LoadKeys(Stage stage)
        {
            String dataPath = "Resources/Keys.xml";

            var keysList = new List<Key>();

            XElement keysXML = XElement.Load(dataPath);
            var xmlKeys = from a in keysXML.Elements("Key") select a;
            foreach (XElement xmlKey in xmlKeys)
            {
                // Key here is the program's binding type with KeyPress and MoveTo; the WPF key
                // enum is always written fully qualified in this file.
                Key key = new Key();
                // Any Button other than a digit or "X" is mapped to Escape.
                key.KeyPress = XMLUtilities.GetKeyfromString(xmlKey.Attribute("Button").Value);
                key.MoveTo = int.Parse(xmlKey.Attribute("MoveTo").Value);
                stage.Keys.Add(key);
            }
        }
        #endregion

        #region Messages

        /// <summary>
        /// Appends one Message per Message element of Resources/Messages.xml to stage.Messages.
        /// Family and Text are both required.
        /// </summary>
        public static void LoadMessages(Stage stage)
        {
            String dataPath = "Resources/Messages.xml";

            var messagesList = new List<Message>();

            XElement messagesXML = XElement.Load(dataPath);
            var xmlMessages = from a in messagesXML.Elements("Message") select a;
            foreach (XElement xmlMessage in xmlMessages)
            {
                Message message = new Message();
                message.Family = xmlMessage.Attribute("Family").Value;
                message.Text = xmlMessage.Attribute("Text").Value;
                stage.Messages.Add(message);
            }
        }

        /// <summary>
        /// Overload that loads from any path or URI that XElement.Load accepts and returns a new
        /// list instead of filling a stage. Only Text is read, so Family stays unset on these
        /// messages.
        /// </summary>
        public static List<Message> LoadMessages(String MessageURI)
        {
            List<Message> newList = new List<Message>();

            XElement messagesXML = XElement.Load(MessageURI);
            var xmlMessages = from a in messagesXML.Elements("Message") select a;
            foreach (XElement xmlMessage in xmlMessages)
            {
                Message message = new Message();
                message.Text = xmlMessage.Attribute("Text").Value;
                newList.Add(message);
            }

            return newList;
        }



        /// <summary>
        /// Rebuilds the company list from a remote briefing service. Companies.xml is loaded and
        /// its Company elements are removed in memory, then the CSV is reset to its header. Next it
        /// obtains a WRAP access token, downloads the briefings for today and tomorrow, and writes
        /// each non-empty BriefingName to both files. Every exception is swallowed. Because
        /// Companies.xml is saved only at the end, a failure leaves that file unchanged.
        /// Companies.csv, however, may already have been cut down to its header.
        /// </summary>
        public static void GetCompanies ()
        {
            try
            {
                var companyXML = XDocument.Load("Resources/Companies.xml");
                // Remove on the query detaches all matching children from the loaded tree; other
                // kinds of root children are kept.
                companyXML.Root.Elements().Where(e => e.Name == "Company").Remove();

                // WriteAllText overwrites the CSV, so it starts with just the "Companies" header
                // line before any name is appended.
                File.WriteAllText("Resources/Companies.csv", "Companies" + "\n");
                WebClient client = new WebClient();
                client.Encoding = Encoding.UTF8;
                // The token endpoint's base comes from the BriefingTokenAddress app setting; the
                // relative name passed to UploadValues below is resolved against it.
                client.BaseAddress = System.Configuration.ConfigurationManager.AppSettings["BriefingTokenAddress"];
                var values = new NameValueCollection();
                values.Add("wrap_name", "owner");
                values.Add("wrap_password", "YOUR_WRAP_PASSWORD");
                values.Add("wrap_scope", "http://relay.example/");
                
                // UploadValues posts the name/value pairs as a form-encoded body and returns the
                // raw response bytes, decoded next as UTF-8.
                byte[] response = client.UploadValues("WRAPv0.9", "POST", values);
                string responseString = Encoding.UTF8.GetString(response);

                // extract the token from the response
                var responseParts = responseString.Split('&').Single(value => value.StartsWith("wrap_access_token=", StringComparison.OrdinalIgnoreCase)).Split('=');
                // The response is split on '&', and Single demands exactly one wrap_access_token
                // entry, throwing otherwise. That entry is then split on '='. For
                // "wrap_access_token=abc%3D&wrap_access_token_expires_in=600", index 1 is
                // "abc%3D", which UrlDecode below turns into "abc=".
                var token = responseParts[1];
                // when making the request, add an Authorization header containing the token 
                string cookie = string.Format("WRAP access_token=\"{0}\"", WebUtility.UrlDecode(token));
                // The same WRAP header value is sent under two header names, and both stay on the
                // client for the download that follows.
                client.Headers.Add("Authorization", cookie);
                client.Headers.Add("AuthorizationToken", cookie);

                // The filter is two dates in MM-dd-yyyy form, today then tomorrow, joined by '/';
                // it is appended verbatim to the BriefingServiceAddress setting.
                string filterdate = DateTime.Now.ToString("MM-dd-yyyy") + "/" + DateTime.Now.AddDays(1).ToString("MM-dd-yyyy");;

                string startPage = client.DownloadString(new Uri(System.Configuration.ConfigurationManager.AppSettings["BriefingServiceAddress"] + filterdate));
                JObject dyn = JObject.Parse(startPage);
                // The JSON must have a top-level Briefings array; if it is absent, reading Count
                // throws and the catch below ends the update before anything is saved.
                JArray briefings = (JArray)dyn["Briefings"];

                for (int i = 0; i < briefings.Count; ++i)
                {
                   var briefingName = briefings[i]["BriefingName"].ToString();
                   // Briefings with an empty name are skipped in both files, so the XML and CSV
                   // receive the same names in the same order.
                   if (briefingName != "")
                   {
                        companyXML.Root.Add(new XElement("Company", new XAttribute("Text", briefingName)));
                        File.AppendAllText("Resources/Companies.csv", briefingName + "\n");
                   }
                }
                // Only now is the rebuilt XML written back, replacing the previous company list on
                // disk.
                companyXML.Save("Resources/Companies.xml");
                
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Replaces stage.Companies with the Company elements of Resources/Companies.xml,
        /// swallowing every exception. If the file cannot be loaded, the throw happens before the
        /// new list is assigned, so the stage keeps its old companies. If a later Company lacks
        /// Text, the stage is left with only the companies read before it.
        /// </summary>
        public static void LoadCompanies(Stage stage)
        {
            String dataPath = "Resources/Companies.xml";

            try
            {
                var companiesList = new List<Company>();

                XElement companiesXML = XElement.Load(dataPath);
                var xmlCompanies = from a in companiesXML.Elements("Company") select a;
                stage.Companies = new List<Company>();

                foreach (XElement xmlCompany in xmlCompanies)
                {

                    Company company = new Company();
                    company.Text = xmlCompany.Attribute("Text").Value;
                    stage.Companies.Add(company);
                }
            }
            catch (System.Exception)
            {
            }


        }

        #endregion

        #region Converters
        /// <summary>
        /// Upper-cases the input so matching ignores letter case; "setBehavior" becomes
        /// "SETBEHAVIOR" and maps to SetBehavior. Any unlisted string, including "STOP", falls
        /// through to Stop.
        /// </summary>
        public static TimelineAction.Actions GetActionfromString(String action) 
        {
            action = action.ToUpper();
            if (action == "PLAY") return TimelineAction.Actions.Play;
            if (action == "PAUSE") return TimelineAction.Actions.Pause;
            if (action == "MOVETO") return TimelineAction.Actions.MoveTo;
            if (action == "SETBEHAVIOR") return TimelineAction.Actions.SetBehavior;
            if (action == "SETSTYLE") return TimelineAction.Actions.SetStyle;
            if (action == "STOPALL") return TimelineAction.Actions.StopAll;
            if (action == "SETMOVETOTIMEOUT") return TimelineAction.Actions.SetMoveToTimeout;
            if (action == "SETMOVETOTRIGGER") return TimelineAction.Actions.SetMoveToTrigger;
            if (action == "ENABLEPIXELSHADER") return TimelineAction.Actions.EnablePixelShader;
            if (action == "DISABLEPIXELSHADER") return TimelineAction.Actions.DisablePixelShader;
            return TimelineAction.Actions.Stop;
        }

        /// <summary>
        /// Case-insensitive like the action converter. Eight names map to palette entries, and
        /// anything else, "white" included, yields ColorPallette.WHITE.
        /// </summary>
        public static System.Windows.Media.Color GetColorfromString(String color) 
        {
            color = color.ToUpper();
            if (color == "BLUE") return ColorPallette.BLUE;
            if (color == "CYAN") return ColorPallette.CYAN;
            if (color == "GREEN") return ColorPallette.GREEN;
            if (color == "ORANGE") return ColorPallette.ORANGE;
            if (color == "PURPLE") return ColorPallette.PURPLE;
            if (color == "TEAL") return ColorPallette.TEAL;
            if (color == "RED") return ColorPallette.RED;
            if (color == "YELLOW") return ColorPallette.YELLOW;
            return ColorPallette.WHITE;
        }

        /// <summary>
        /// Unlike the other converters, this comparison is case-sensitive, so "quadEaseOut" does
        /// not match and falls through to Linear, the same result as an explicit "Linear".
        /// </summary>
        public static PennerDoubleAnimation.Equations GetEasingFunctionFromString(String equation)
        {
            if (equation == "Linear") return PennerDoubleAnimation.Equations.Linear;

            if (equation == "QuadEaseOut") return PennerDoubleAnimation.Equations.QuadEaseOut;
            if (equation == "QuadEaseIn") return PennerDoubleAnimation.Equations.QuadEaseIn;
            if (equation == "QuadEaseInOut") return PennerDoubleAnimation.Equations.QuadEaseInOut;
            if (equation == "QuadEaseOutIn") return PennerDoubleAnimation.Equations.QuadEaseOutIn;

            if (equation == "ExpoEaseOut") return PennerDoubleAnimation.Equations.ExpoEaseOut;
            if (equation == "ExpoEaseIn") return PennerDoubleAnimation.Equations.ExpoEaseIn;
            if (equation == "ExpoEaseInOut") return PennerDoubleAnimation.Equations.ExpoEaseInOut;
            if (equation == "ExpoEaseOutIn") return PennerDoubleAnimation.Equations.ExpoEaseOutIn;

            if (equation == "CubicEaseOut") return PennerDoubleAnimation.Equations.CubicEaseOut;
            if (equation == "CubicEaseIn") return PennerDoubleAnimation.Equations.CubicEaseIn;
            if (equation == "CubicEaseInOut") return PennerDoubleAnimation.Equations.CubicEaseInOut;
            if (equation == "CubicEaseOutIn") return PennerDoubleAnimation.Equations.CubicEaseOutIn;

            if (equation == "QuartEaseOut") return PennerDoubleAnimation.Equations.QuartEaseOut;
            if (equation == "QuartEaseIn") return PennerDoubleAnimation.Equations.QuartEaseIn;
            if (equation == "QuartEaseInOut") return PennerDoubleAnimation.Equations.QuartEaseInOut;
            if (equation == "QuartEaseOutIn") return PennerDoubleAnimation.Equations.QuartEaseOutIn;

            if (equation == "QuintEaseOut") return PennerDoubleAnimation.Equations.QuintEaseOut;
            if (equation == "QuintEaseIn") return PennerDoubleAnimation.Equations.QuintEaseIn;
            if (equation == "QuintEaseInOut") return PennerDoubleAnimation.Equations.QuintEaseInOut;
            if (equation == "QuintEaseOutIn") return PennerDoubleAnimation.Equations.QuintEaseOutIn;

            if (equation == "CircEaseOut") return PennerDoubleAnimation.Equations.CircEaseOut;
            if (equation == "CircEaseIn") return PennerDoubleAnimation.Equations.CircEaseIn;
            if (equation == "CircEaseInOut") return PennerDoubleAnimation.Equations.CircEaseInOut;
            if (equation == "CircEaseOutIn") return PennerDoubleAnimation.Equations.CircEaseOutIn;

            if (equation == "SineEaseOut") return PennerDoubleAnimation.Equations.SineEaseOut;
            if (equation == "SineEaseIn") return PennerDoubleAnimation.Equations.SineEaseIn;
            if (equation == "SineEaseInOut") return PennerDoubleAnimation.Equations.SineEaseInOut;
            if (equation == "SineEaseOutIn") return PennerDoubleAnimation.Equations.SineEaseOutIn;

            if (equation == "ElasticEaseOut") return PennerDoubleAnimation.Equations.ElasticEaseOut;
            if (equation == "ElasticEaseIn") return PennerDoubleAnimation.Equations.ElasticEaseIn;
            if (equation == "ElasticEaseInOut") return PennerDoubleAnimation.Equations.ElasticEaseInOut;
            if (equation == "ElasticEaseOutIn") return PennerDoubleAnimation.Equations.ElasticEaseOutIn;

            if (equation == "BounceEaseOut") return PennerDoubleAnimation.Equations.BounceEaseOut;
            if (equation == "BounceEaseIn") return PennerDoubleAnimation.Equations.BounceEaseIn;
            if (equation == "BounceEaseInOut") return PennerDoubleAnimation.Equations.BounceEaseInOut;
            if (equation == "BounceEaseOutIn") return PennerDoubleAnimation.Equations.BounceEaseOutIn;

            if (equation == "BackEaseOut") return PennerDoubleAnimation.Equations.BackEaseOut;
            if (equation == "BackEaseIn") return PennerDoubleAnimation.Equations.BackEaseIn;
            if (equation == "BackEaseInOut") return PennerDoubleAnimation.Equations.BackEaseInOut;
            if (equation == "BackEaseOutIn") return PennerDoubleAnimation.Equations.BackEaseOutIn;

            return PennerDoubleAnimation.Equations.Linear;
        }

        /// <summary>
        /// Case-sensitive: "0" to "9" map to the top-row digit keys D0 to D9 and only an uppercase
        /// "X" maps to X. A lowercase "x", a keypad name or anything else returns Escape.
        /// </summary>
        public static System.Windows.Input.Key GetKeyfromString(String key) 
        {
            if (key == "0") return System.Windows.Input.Key.D0;
            if (key == "1") return System.Windows.Input.Key.D1;
            if (key == "2") return System.Windows.Input.Key.D2;
            if (key == "3") return System.Windows.Input.Key.D3;
            if (key == "4") return System.Windows.Input.Key.D4;
            if (key == "5") return System.Windows.Input.Key.D5;
            if (key == "6") return System.Windows.Input.Key.D6;
            if (key == "7") return System.Windows.Input.Key.D7;
            if (key == "8") return System.Windows.Input.Key.D8;
            if (key == "9") return System.Windows.Input.Key.D9;
            if (key == "X") return System.Windows.Input.Key.X;

            return System.Windows.Input.Key.Escape;
        }
        #endregion

    }
}
