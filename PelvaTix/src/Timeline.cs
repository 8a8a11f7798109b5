/*
 * Holds a stage's list of timeline actions, in the order they were added, and a time cursor, along
 * with counters and flags for timed and triggered jumps. MoveTo sets the cursor and zeroes every
 * timeout and trigger field, so no jump carries those settings with it.
 */
using System.Collections.Generic;

namespace PelvaTix
{
    public class Timeline
    {
        public List<TimelineAction> actions = new List<TimelineAction>();
        public double TimeTick = 0;
        public int MoveToTimeoutDuration = 0;
        public int MoveToTimeoutCounter = 0;
        public int MoveToTimeoutTimeTick = 0;
        public bool MoveToTrigger = false;
        public int MoveToTriggerTimeTick = 0;
        private Stage stage;

        public Timeline(Stage s)
        {
            stage = s;

        }

        public void AddTimelineAction(TimelineAction a)
        {
            actions.Add(a);
        }

        public void MoveTo(int Tick)
        {
            MoveToTimeoutDuration = 0;
            MoveToTimeoutCounter = 0;
            MoveToTimeoutTimeTick = 0;
            MoveToTrigger = false;
            MoveToTriggerTimeTick = 0;
            TimeTick = Tick;

        }

    }
}
