/*
 * Checks the AI walkers in the location level: the start controller that switches the characters
 * on, the path walker with its end-of-path options, the random walker and the random waypoint
 * walker. StartWalker loads a fresh level and finds a character while it is still off, so a setUp
 * action can change its settings before it starts. Until and Walk then run 0.02 s frames. Walk
 * watches the walker's stand and point-accepted flags across each frame and records every change
 * in a Track, and Order turns a path walker's destinations into element indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenteNo.AI;
using Xunit;

namespace ZenteNo.Tests
{
    public class WalkerTests : EngineTest
    {
        /// <summary>
        /// The destinations a walker sent; where its stands began, their length, its facing after.
        /// </summary>
        sealed class Track
        {
            /// <summary>
            /// Stood and Faced each gain an entry at the end of a stand, while StoodAt gains one at
            /// its start, so StoodAt is one longer when the walk ends during a stand.
            /// </summary>
            public readonly List<Vector3> Sent = new List<Vector3>(), StoodAt = new List<Vector3>(), Faced = new List<Vector3>();
            public readonly List<float> Stood = new List<float>();
        }

        /// <summary>
        /// Loads the location, sets up the character while it is off, and runs frames until it is on.
        /// </summary>
        static T StartWalker<T>(string name, Action<T> setUp = null) where T : AIMove
        {
            Load(Example.Program.LocationLevel);
            // The children are searched instead of using GameObject.Find, which skips inactive
            // objects, because the characters are still off right after loading. Single fails the
            // test on a missing or repeated name.
            var characters = Find<AIStartController>("CharactersStart").Characters.transform;
            var walker = Enumerable.Range(0, characters.childCount).Select(characters.GetChild)
                .Single(c => c.name == name).GetComponent<T>();
            if (setUp != null)
                setUp(walker);
            // Gives the start controller up to 1 s to switch the characters on.
            Assert.True(Until(() => walker.gameObject.activeInHierarchy, 1) >= 0);
            return walker;
        }

        /// <summary>
        /// Runs frames until the condition holds; the time it took, or -1 past the limit.
        /// </summary>
        static float Until(Func<bool> condition, float seconds)
        {
            // The condition is tested before each frame, so a condition that is already true
            // returns 0; the result counts only the 0.02 s steps this loop ran.
            for (var t = 0f; t <= seconds; t += 0.02f)
            {
                if (condition())
                    return t;
                Host.Frame(0.02f);
            }
            return -1;
        }

        static Track Walk(AIMove walker, float seconds, int sends = int.MaxValue)
        {
            var track = new Track();
            // A destination already set when the walk begins counts as the first one sent, and it
            // counts toward sends.
            if (walker._agent.hasPath)
                track.Sent.Add(walker._agent.destination);
            var standStart = 0f;
            for (var t = 0f; t < seconds && track.Sent.Count < sends; t += 0.02f)
            {
                // The flags are read before the frame, so each change during that frame is seen
                // exactly once as a transition.
                bool accepted = walker._findPointAccepted, standing = walker._isStand;
                Host.Frame(0.02f);
                if (!standing && walker._isStand)
                {
                    standStart = Time.time;
                    track.StoodAt.Add(walker.transform.position);
                }
                if (standing && !walker._isStand)
                {
                    track.Stood.Add(Time.time - standStart);
                    track.Faced.Add(walker.transform.forward);
                }
                // The accepted flag falling from true to false marks a newly sent destination,
                // which is read from the agent after the frame.
                if (accepted && !walker._findPointAccepted)
                    track.Sent.Add(walker._agent.destination);
            }
            return track;
        }

        static List<int> Order(AIMovePath walker, Track track)
        {
            // Each destination becomes the index of the element at exactly that position, or -1; a
            // repeat of the previous index is then dropped, so [0, 1, 1, 2] becomes [0, 1, 2].
            var order = track.Sent.Select(p => walker.InfoElements.FindIndex(e => e.Position == p)).ToList();
            return order.Where((index, i) => i == 0 || order[i - 1] != index).ToList();
        }

        [Fact]
        public void StartControllerSwitchesTheCharactersOnAfterItsTime()
        {
            Load(Example.Program.LocationLevel);
            var characters = Find<AIStartController>("CharactersStart").Characters;
            // At 0.4 s the characters are still off and by 0.5 s they are on; the controller's
            // object can no longer be found, and Walker is already heading to (5, 0, 0).
            Host.Wait(0.4f);
            Assert.False(characters.activeSelf);
            Host.Wait(0.1f);
            Assert.True(characters.activeSelf);
            Assert.Null(GameObject.Find("CharactersStart"));
            Assert.Equal(new Vector3(5, 0, 0), Find<NavMeshAgent>("Walker").destination);
        }

        [Fact]
        public void PathWalkerWalksItsElementsStandsAndRestarts()
        {
            var walker = StartWalker<AIMovePath>("Walker");
            var animation = walker.GetComponent<Animation>();
            var e = walker.InfoElements.Select(i => i.Position).ToList();
            Host.Wait(0.5f);
            Assert.True(animation.IsPlaying("walk"));
            // The first stand comes at element 1; during it the position stays fixed and look
            // plays.
            Assert.True(Until(() => walker._isStand, 10) > 0);
            Assert.Equal(e[1], walker._agent.destination);
            var at = walker.transform.position;
            Host.Wait(0.5f);
            Assert.True(animation.IsPlaying("look"));
            Assert.Equal(at, walker.transform.position);
            // Half a second of the stand has already passed, so the 1.4 to 1.6 s until the walker
            // heads for element 2 puts the whole stand near 2 s, as the option test also checks.
            Assert.InRange(Until(() => walker._agent.destination == e[2], 3), 1.4f, 1.6f);
            // The leg to element 2 runs at speed 3 and the leg back to element 0 at speed 1; the
            // next trip to element 2 plays run again, showing that the path restarts.
            Assert.Equal(3, walker._agent.speed);
            Assert.True(Until(() => walker._agent.destination == e[0], 3) > 0);
            Assert.Equal(1, walker._agent.speed);
            Assert.True(Until(() => walker._agent.destination == e[2] && animation.IsPlaying("run"), 15) > 0);
        }

        [Fact]
        public void EachEndOfPathOptionOrdersTheElementsAndStandsOncePerArrival()
        {
            var walker = StartWalker<AIMovePath>("Walker");
            // Walk stops after six destinations; by default the order restarts from element 0
            // after element 2.
            var track = Walk(walker, 40, 6);
            Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, Order(walker, track));

            // StartWalker reloads the level, so each option gets a fresh walker that is set up
            // before it starts.
            walker = StartWalker<AIMovePath>("Walker", w => w.EndOfPathOption = AIMovePath.EndPath.ComeBackAndRestart);
            track = Walk(walker, 40, 7);
            // ComeBackAndRestart walks back through element 1 to element 0 before going forward
            // again. Element 1 is reached three times in these seven sends, giving three stands of
            // about 2 s each, all within 0.6 of it.
            Assert.Equal(new[] { 0, 1, 2, 1, 0, 1, 2 }, Order(walker, track));
            Assert.Equal(3, track.Stood.Count);
            Assert.All(track.Stood, s => Assert.InRange(s, 1.95f, 2.05f));
            Assert.All(track.StoodAt, p => Assert.True(Vector3.Distance(p, walker.InfoElements[1].Position) < 0.6f));

            walker = StartWalker<AIMovePath>("Walker", w => w.EndOfPathOption = AIMovePath.EndPath.Nothing);
            // With Nothing, the walker visits each element once, is then disabled and stays in
            // place for 2 s.
            track = Walk(walker, 16);
            Assert.Equal(new[] { 0, 1, 2 }, Order(walker, track));
            Assert.False(walker.enabled);
            var end = walker.transform.position;
            Host.Wait(2);
            Assert.Equal(end, walker.transform.position);
        }

        [Fact]
        public void RandomWalkerWalksToPointsAroundItsStartAndStandsBetween()
        {
            // Seed 3 fixes the walker's draws, which keeps the timing checks below repeatable.
            UnityEngine.Random.InitState(3);
            var wanderer = StartWalker<AIMoveRandom>("Wanderer");
            var animation = wanderer.GetComponent<Animation>();
            // The wanderer stands within 0.1 s of switching on, plays idle, then moves off within
            // 3 s playing walk.
            Assert.True(Until(() => wanderer._isStand, 0.1f) >= 0);
            Host.Wait(0.5f);
            Assert.True(animation.IsPlaying("idle"));
            Assert.True(Until(() => !wanderer._isStand, 3) >= 0);
            Host.Wait(0.5f);
            Assert.True(animation.IsPlaying("walk"));
            var track = Walk(wanderer, 30);
            Assert.True(track.Sent.Count >= 3);
            // There is exactly one more destination than finished stands, and each stand lasts 1
            // to 3 s. Every destination lies on y = 0 within 4 of the start, and each stand begins
            // within 0.6 of the destination sent before it.
            Assert.Equal(track.Sent.Count, track.Stood.Count + 1);
            Assert.All(track.Stood, s => Assert.InRange(s, 1, 3));
            Assert.All(track.Sent, p => Assert.True(p.y == 0 && Vector3.Distance(p, wanderer.StartPosition) <= 4));
            for (var i = 0; i < track.StoodAt.Count; i++)
                Assert.True(Vector3.Distance(track.StoodAt[i], track.Sent[i]) < 0.6f);
        }

        [Fact]
        public void RandomWalkerWithAnEmptyStandRangeNeverStands()
        {
            UnityEngine.Random.InitState(3);
            // A stand end equal to the stand start leaves no stand time, so over 20 s the wanderer
            // keeps receiving destinations but no stand ever begins.
            var wanderer = StartWalker<AIMoveRandom>("Wanderer", w => w.RangeTimeStandEnd = w.RangeTimeStandStart);
            var track = Walk(wanderer, 20);
            Assert.True(track.Sent.Count >= 3);
            Assert.Empty(track.StoodAt);
        }

        [Fact]
        public void WaypointWalkerGoesBetweenSharedAndOwnWaypointsStandsAndLooks()
        {
            UnityEngine.Random.InitState(5);
            var guide = StartWalker<AIMoveRandomWaypoint>("Guide", g => g.DefaultSpeed = 4);
            // The shared waypoints come first, so waypoints[0] is the first shared one.
            var waypoints = guide.GameObjectInfoElement.InfoElements.Concat(guide.InfoElements).ToList();
            var track = Walk(guide, 40);
            // With seed 5 and speed 4, 40 s of walking uses exactly three distinct waypoints, all
            // taken from the combined list.
            Assert.True(track.Sent.All(p => waypoints.Any(w => w.Position == p)));
            Assert.Equal(3, track.Sent.Distinct().Count());
            Assert.NotEmpty(track.Stood);
            Assert.All(track.Stood, s => Assert.InRange(s, 1, 2.05f));
            // Stands happen only near the first shared waypoint, and afterwards the guide faces
            // its LookAt; a dot product above 0.99 allows about 8 degrees of error.
            Assert.All(track.StoodAt, p => Assert.True(Vector3.Distance(p, waypoints[0].Position) < 1));
            var toTower = (waypoints[0].LookAt.transform.position - waypoints[0].Position).normalized;
            Assert.All(track.Faced, f => Assert.True(Vector3.Dot(f, toTower) > 0.99f));
        }

        [Fact]
        public void WaypointWalkerRejectsARepeatedDraw()
        {
            UnityEngine.Random.InitState(5);
            var guide = StartWalker<AIMoveRandomWaypoint>("Guide", g =>
            {
                g.DefaultSpeed = 4;
                // The first shared waypoint is removed before the guide starts, and still no
                // destination is sent twice in a row over at least six sends.
                g.GameObjectInfoElement.InfoElements.RemoveAt(0);
            });
            var track = Walk(guide, 30);
            Assert.True(track.Sent.Count >= 6);
            for (var i = 1; i < track.Sent.Count; i++)
                Assert.NotEqual(track.Sent[i - 1], track.Sent[i]);
        }

        [Fact]
        public void EmptyWaypointsAndPathElementsAndClear()
        {
            // A default waypoint is empty, and either a position or CanStand makes it non-empty.
            // For path elements, CanStand or IsDefaultSpeed set to false does the same, and Clear
            // makes a filled element empty again with Time back to 0.
            Assert.True(new AIWaypoint().IsEmpty());
            Assert.False(new AIWaypoint { Position = new Vector3(1, 0, 0) }.IsEmpty());
            Assert.False(new AIWaypoint { CanStand = true }.IsEmpty());
            Assert.False(new AIMovePathElement { CanStand = true }.IsEmpty());
            Assert.False(new AIMovePathElement { IsDefaultSpeed = false }.IsEmpty());
            var element = new AIMovePathElement { Position = new Vector3(5, 0, 0), DefaultAction = false, Time = 2 };
            Assert.False(element.IsEmpty());
            element.Clear();
            Assert.True(element.IsEmpty());
            Assert.Equal(0, element.Time);
        }
    }
}
