/*
 * Plays scripted sessions of the game through typed commands such as key, drag, tap, click, wait
 * and show. It then checks live objects, GameArea state and the text screen that show returns.
 * Each test begins with its own Session and starts a level. It then uses Stack, Play or WaitUntil
 * to advance until a condition holds before it asserts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Play: steer, land and clear, the danger warning, fail and continue, the debug keys.</summary>
public class PlayTests
{
    [Fact]
    public void ArrowsDragAndFastDropsSteerTheBlockAndTheTowerFollows()
    {
        Session session = Session.Start();
        session.StartLevel();
        session.Stack(() => session.Game.CurrentScore > 0);
        session.WaitUntil(() => session.Game.CurrentBlock != null);
        Block block = session.Game.CurrentBlock.Block;
        int start = block.Index;

        session.Type("key LeftArrow");
        // The left arrow takes the block to GameArea.GetPreviousIndex of its start, and the two
        // right arrows after it end one step past the start.
        Assert.Equal(GameArea.GetPreviousIndex(start), block.Index);
        session.Type("key RightArrow", "key RightArrow");
        Assert.Equal(GameArea.GetNextIndex(start), block.Index);
        // 0.35 of the width turns twice: the first step needs 0.1, the second 0.1, a third 0.2 more.
        session.Type("drag 0.5 0.85");
        // Both turns go left, from start + 1 down to start - 1, passed through NormalizeIndex as
        // the block's own index is.
        Assert.Equal(GameArea.NormalizeIndex(start + 1 - 2), block.Index);

        session.Type("wait 0.3");
        // After 0.3 seconds the game's rotation should be the reference rotation plus 90 degrees
        // about up. AngleAxis about up has x and z at 0, so y*y + w*w is the whole dot product.
        // Taking its absolute value treats q and -q as the same rotation, and a value above 0.9999
        // allows about 1.6 degrees of difference.
        Quaternion expected = Quaternion.AngleAxis(session.Game.CurrentBlock.ReferenceObject.CurrentRotation + 90f, Vector3.up);
        Quaternion actual = session.Game.transform.localRotation;
        Assert.True(Math.Abs(expected.y * actual.y + expected.w * actual.w) > 0.9999f);
        BlockProjection[] projections = UnityEngine.Object.FindObjectsOfType<BlockProjection>();
        // One projection stands for each part of the falling block's width.
        Assert.Equal(block.Width, projections.Length);
        foreach (BlockProjection projection in projections)
        {
            Vector3 position = projection.transform.localPosition;
            // Turns each projection's x and z position into an angle in degrees and divides it by
            // the angle of one index. With 10 parts in a floor that angle is 36 degrees, so a
            // projection at 108 degrees belongs to index 3, and one at -36 degrees gives -1 before
            // NormalizeIndex.
            int index = GameArea.NormalizeIndex((int)Math.Round(Math.Atan2(position.z, position.x) * 180 / Math.PI / (360f / Parameters.BlockPartCountInFloor)));
            float floorY = BlockPartObject.GetYPosition(session.Game.GameArea.GetAvailableFloorNoAtIndex(index)).y;
            // Each projection must lie 0.05 above the first free floor of its own column, compared
            // to three decimals.
            Assert.Equal(floorY + 0.05f, position.y, 3);
        }

        // Each floor takes GameFrameTime; a fast drop lands from the top well inside 16 of them.
        foreach (string[] drop in new[] { new[] { "key Space" }, new[] { "tap", "tap" } })
        {
            // Each drop starts from a fresh block on the top floor, MaxFloorCount - 1, so the 1.3
            // seconds below cover a fall through every floor.
            session.WaitUntil(() => session.Game.CurrentBlock != null && session.Game.CurrentBlock.Block.CurrentFloor == Parameters.MaxFloorCount - 1);
            BlockObject current = session.Game.CurrentBlock;
            session.Type(drop);
            session.Type("wait 1.3");
            // A different current block means the dropped one has landed and a new one has come.
            Assert.NotSame(current, session.Game.CurrentBlock);
        }
    }

    [Fact]
    public void FullFloorsClearWithParticleShakeAndPopUps()
    {
        Session session = Session.Start(5);
        session.StartLevel();
        ScoreChangePanel panel = session.Find<ScoreChangePanel>("ScoreChangePanel");

        session.Play(() => session.Game.GameArea.DestructionCount > 0);
        session.Type("wait 0.1");

        GameObject particle = Engine.Live.First(go => go.name == "FloorDestroyParticle(Clone)");
        // The camera is shaken away from its rest position just after the clear.
        Assert.NotEqual(Vector3.zero, session.Game.GameCamera.transform.localPosition);
        Text[] popUps = Engine.Live.Where(go => go.name == "ScoreChangeWidget(Clone)").Select(go => go.GetComponent<ScoreChangeWidget>().scoreText).ToArray();
        // The clear pop-up shows DestoryFloorScore per destroyed floor plus DestoryFloorExtraScore
        // per floor past the first. The totals of 40, 100 and 160 that GameAreaTests expects for
        // 1, 2 and 3 floors fit 40 and 20, so under those parameters two floors give 2 * 40 + 20 =
        // 100.
        Text clear = popUps.Single(text => text.text == "+" + (Parameters.DestoryFloorScore * session.Game.GameArea.DestructionCount + Parameters.DestoryFloorExtraScore * (session.Game.GameArea.DestructionCount - 1)));
        Color expected = panel.ImportanceLevelColors[session.Game.GameArea.DestructionCount];
        // The colour comes from the panel's table, indexed by the number of floors destroyed; only
        // r, g and b are compared, leaving alpha free.
        Assert.Equal((expected.r, expected.g, expected.b), (clear.color.r, clear.color.g, clear.color.b));

        // One second later the shake is over, the tower matches the board again, and the screen
        // shows the current score and a progress goal of 200.
        string screen = session.Type("wait 1", "show");
        session.AssertTowerMatchesBoard();
        Assert.Equal(Vector3.zero, session.Game.GameCamera.transform.localPosition);
        Assert.Contains("ScoreText: " + session.Game.CurrentScore, screen);
        Assert.Contains("ProgressText: " + session.Game.GameArea.CurrentProgress + "/200", screen);
        session.Type("wait 4.2");
        // After 4.2 more seconds the particle object has been destroyed.
        Assert.True(particle == null);

        // Pop-ups whose animation has ended are used again, so there are fewer than score changes.
        int changes = 0;
        // Counts only gains; play then stops after four of them or when the level ends.
        session.Game.OnScoreChanged += (total, change, importance) => changes += change > 0 ? 1 : 0;
        session.Play(() => changes >= 4 || session.Game.GameArea.IsOver);
        Assert.True(Engine.Live.Count(go => go.name == "ScoreChangeWidget(Clone)") < popUps.Length + changes);
    }

    // The pulse is a sine: from three frames in a row, cos(speed * frame time) = (y1 + y3) / 2y2.
    private static float PulseSpeed(Session session, EndIndicator indicator)
    {
        float[] y = new float[3];
        for (int i = 0; i < 3; i++)
        {
            session.Type("wait " + Engine.FrameTime);
            // Maps the alpha back to a sine value from -1 to 1, taking alpha = 0.5 + PulseAmount *
            // (y + 1) / 2, so an alpha of 0.5 gives -1 and 0.5 + PulseAmount gives 1.
            y[i] = 2f * (indicator.GetComponent<MeshRenderer>().sharedMaterial.color.a - 0.5f) / indicator.PulseAmount - 1f;
        }
        // Acos only returns 0 to pi, so the speed comes out right only while speed * FrameTime
        // stays below pi.
        return (float)(Math.Acos((y[0] + y[2]) / (2 * y[1])) / Engine.FrameTime);
    }

    [Fact]
    public void EndIndicatorFadesInAndPulsesByTheDanger()
    {
        Session session = Session.Start(3);
        session.StartLevel();
        EndIndicator indicator = session.Game.EndIndicator;
        float Alpha() => indicator.GetComponent<MeshRenderer>().sharedMaterial.color.a;

        // Hidden on every screen below FloorToShowIndicator; there it begins to fade in.
        session.Stack(() =>
        {
            bool reached = session.Game.GameArea.CurrentHighestFloor >= Parameters.FloorToShowIndicator;
            // On every stacking step below the indicator floor, the show screen must not list the
            // indicator.
            Assert.True(reached || !session.Type("show").Contains("EndIndicator:"));
            return reached;
        });
        Assert.Contains("EndIndicator: 0.0", session.Type("wait 0.1", "show"));
        session.Play(() => Alpha() >= 0.5f, false);

        int highest = session.Game.GameArea.CurrentHighestFloor;
        // Danger runs from 0 at FloorToShowIndicator to 1 at FloorToEndGame - 1 and is clamped
        // outside that range. With 6 and 10 as those floors, a highest floor of 7 gives (7 - 6) /
        // (10 - 1 - 6) = 1/3, a third of the way from MinPulseSpeed to MaxPulseSpeed.
        float danger = Mathf.Clamp01((float)(highest - Parameters.FloorToShowIndicator) / (Parameters.FloorToEndGame - 1 - Parameters.FloorToShowIndicator));
        // Compared to one decimal place against the speed estimated from three frames.
        Assert.Equal(Mathf.Lerp(indicator.MinPulseSpeed, indicator.MaxPulseSpeed, danger), PulseSpeed(session, indicator), 1);
        Assert.InRange(Alpha(), 0.5f, 0.75f);

        // F ends the level, and once the next game starts the indicator is hidden again.
        Assert.DoesNotContain("EndIndicator:", session.Type("key F", "wait 1", "click StartGameButton", "show"));
    }

    [Fact]
    public void FailingOffersContinueWhileRetriesRemainThenOnlyRestart()
    {
        Session session = Session.Start(3);
        session.StartLevel();

        // Runs MaxRetryCount + 1 failures: each one but the last offers Continue, and the last
        // offers only Restart.
        for (int retry = 0; retry <= Parameters.MaxRetryCount; retry++)
        {
            session.Stack(() => session.Game.GameArea.IsOver);
            string failed = session.Type("wait 1.5", "show");
            Assert.Contains("InfoText: FAILED", failed);
            Assert.Contains("[RestartButton]", failed);
            if (retry == Parameters.MaxRetryCount)
            {
                Assert.DoesNotContain("[ContinueButton]", failed);
                break;
            }
            Assert.Contains("[ContinueButton]", failed);
            int highest = session.Game.GameArea.CurrentHighestFloor;

            session.Type("click ContinueButton", "wait 1");

            Assert.False(session.Game.GameArea.IsOver);
            // Continuing takes five floors off the top height, and the level goes on.
            Assert.Equal(highest - 5, session.Game.GameArea.CurrentHighestFloor);
            session.AssertTowerMatchesBoard();
        }

        string restarted = session.Type("click RestartButton", "wait 1", "show");
        // Restart starts over with a score of 0, no failure text, no '#' in any floor of the tower
        // and RetryCount back to 0.
        Assert.Contains("ScoreText: 0", restarted);
        Assert.DoesNotContain("InfoText", restarted);
        Assert.DoesNotContain(session.Tower(), floor => floor.Contains('#'));
        Assert.Equal(0, session.Game.GameArea.RetryCount);
    }

    [Fact]
    public void DebugKeysClearThreeFloorsWithoutScoreAndPassTheLevel()
    {
        Session session = Session.Start(3);
        session.StartLevel();
        // The tower needs at least five floors so that three can be taken away.
        session.Stack(() => session.Game.GameArea.CurrentHighestFloor >= 5);
        int highest = session.Game.GameArea.CurrentHighestFloor, score = session.Game.CurrentScore;

        // D clears three floors within 0.6 seconds and, unlike a normal clear, adds no score.
        session.Type("key D", "wait 0.6");

        Assert.Equal(highest - 3, session.Game.GameArea.CurrentHighestFloor);
        Assert.Equal(score, session.Game.CurrentScore);
        session.AssertTowerMatchesBoard();

        string screen = session.Type("key F", "wait 1", "show");
        Assert.Contains("InfoText: LEVEL PASSED", screen);
        Assert.Contains("[StartGameButton]", screen);
        // Passing the level raises the saved CurrentLevel to 4, one past the 3 this session was
        // started with.
        Assert.Equal(4, GameSave.UserData.CurrentLevel);
    }
}
