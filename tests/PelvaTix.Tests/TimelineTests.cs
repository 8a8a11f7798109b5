/*
 * Checks that XMLUtilities.LoadTimelineActions turns the shipped Resources/Timeline.xml into
 * TimelineAction objects that match the file element for element. The XML is read again with LINQ
 * to XML, and its TimelineAction elements are paired with the loaded list by position, so both
 * must keep file order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PelvaTix.Tests
{
    public class TimelineTests
    {
        /// <summary>
        /// The shipped timeline loads with each action parsed to the kind its file names (a
        /// misspelt action would silently become Stop), every action kind in use, and each
        /// action's arguments kept under the names Stage and TimelineAction read.
        /// </summary>
        [Fact]
        public void ShippedTimelineParsesEveryActionToItsKindWithItsArguments()
        {
            List<TimelineAction> actions = XMLUtilities.LoadTimelineActions();
            List<XElement> xmlActions = XElement.Load("Resources/Timeline.xml").Elements("TimelineAction").ToList();

            // Checking the counts first keeps the index loop below from running past the end of
            // the XML list.
            Assert.Equal(xmlActions.Count, actions.Count);
            for (int i = 0; i < actions.Count; i++)
            {
                // The comparison ignores case, so an attribute written "moveTo" still matches the
                // enum name MoveTo.
                Assert.Equal(xmlActions[i].Attribute("Action").Value, actions[i].action.ToString(), ignoreCase: true);
                Assert.Equal(xmlActions[i].Descendants("Argument").ToDictionary(a => a.Attribute("Name").Value, a => a.Attribute("Value").Value), actions[i].Arguments);
            }
            // Loop is the one kind the shipped file need not use.
            var unused = Enum.GetValues(typeof(TimelineAction.Actions)).Cast<TimelineAction.Actions>()
                .Where(kind => kind != TimelineAction.Actions.Loop && !actions.Any(a => a.action == kind));
            Assert.Empty(unused);

            // Only the kinds listed here have their argument names checked.
            var required = new Dictionary<TimelineAction.Actions, string[]>
            {
                { TimelineAction.Actions.MoveTo, new[] { "TimeTick" } },
                { TimelineAction.Actions.SetMoveToTimeout, new[] { "Duration", "TimeTick" } },
                { TimelineAction.Actions.SetMoveToTrigger, new[] { "TimeTick" } },
                { TimelineAction.Actions.SetBehavior, new[] { "BehaviorID" } },
                { TimelineAction.Actions.SetStyle, new[] { "StyleID" } }
            };
            foreach (TimelineAction a in actions.Where(a => required.ContainsKey(a.action)))
            {
                // The message names the action, its TimeTick and the missing name, so the entry
                // can be found in the file.
                Assert.All(required[a.action], name => Assert.True(a.Arguments.ContainsKey(name), a.action + " at " + a.TimeTick + " lacks " + name));
            }
        }
    }
}
