/*
 * Drives whole rides through the Board code and checks speed, trick scoring, landing ratings,
 * crashes, streaks, coping tricks, lane swipes, coins, the piñata and the trick tutorials. Ride
 * and Walls set up a booted game with wall boxes in every lane, and Play and DropIn start the run
 * and tap the rider onto the ramp. Launch and Land move the rider by writing its position and
 * Rigidbody2D velocity directly, and Trick taps a Board method on or off. Until steps frames until
 * a condition holds and fails the test if it never does. Most tests chain these helpers in a fixed
 * order: launch, then hold tricks or step frames, then land.
 */
using System;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>
/// The ride's rules through Board's own code. The blank scene holds no level, so each test gives the
/// location the wall its art holds at every lane: below the coping (0, 0) the ramp, above it the open
/// air (Wall layer), which the rider's raycasts find. The rider comes back up the wall as a ride
/// across the pipe brings it (Launch), and comes down straight or turned (Land), as the player times
/// the spin.
/// </summary>
public class RideTests : SceneTest
{
    /// <summary>
    /// These accessors read GameState.Instance on every call, so after a fresh Boot they return the
    /// new rider and HUD rather than ones kept from earlier.
    /// </summary>
    static Board Rider { get { return GameState.Instance.board; } }
    static Rigidbody2D Body { get { return Rider.GetComponent<Rigidbody2D>(); } }
    static UIGame Hud { get { return GameState.Instance.uiGame; } }

    /// <summary>Builds the wall, then resets the rider on it, as entering the main menu does.</summary>
    static void Walls()
    {
        // Every lane gets the same two boxes, so a lane change still finds the same wall.
        foreach (RampLane lane in Rider.ramp.lanes)
        {
            // Centre (-50, -500) and size 100 by 1000 give a box from x -100 to 0 and y -1000 to
            // 0, so its top edge is the coping height.
            Box(lane, "Ramp", new Vector2(-50f, -500f), new Vector2(100f, 1000f));
            // Centre (-50, 50) and size 100 by 100 span y 0 to 100, so this box starts exactly
            // where the ramp box ends.
            Box(lane, "Wall", new Vector2(-50f, 50f), new Vector2(100f, 100f));
        }
        // Reset runs after every box exists, so whatever it places the rider against is already in
        // the scene.
        Rider.Reset();
    }

    static void Box(RampLane lane, string layer, Vector2 centre, Vector2 size)
    {
        GameObject box = new GameObject(layer);
        box.layer = LayerMask.NameToLayer(layer);
        // Parenting with worldPositionStays false is followed by setting the world position, so
        // the centre is in world coordinates whatever the lane's own position is.
        box.transform.SetParent(lane.transform, false);
        box.transform.position = centre;
        box.AddComponent<BoxCollider2D>().size = size;
    }

    /// <summary>A player past the tutorials, with every trick, drops in with a tap off the UI.</summary>
    static void Ride()
    {
        Boot();
        // The chained assignment sets all three flags, so no tutorial step or trick tip pauses the
        // run.
        GameState.Instance.tutorialComplete = GameState.Instance.trickTutorialComplete = GameState.Instance.trickCombineTutorialComplete = true;
        // With every trick unlocked and activated, any trick name a test taps is available.
        foreach (Data.Trick trick in GameState.Instance.data.tricks)
            trick.unlocked = trick.activated = true;
        Walls();
        Play();
    }

    static void Play()
    {
        // After this tap the rider waits; DropIn then supplies the tap that starts the ride.
        Program.Run("tap UIMainMenu.ButtonPlay");
        DropIn();
    }

    /// <summary>A tap off the UI, then the drop-in onto the ramp.</summary>
    static void DropIn()
    {
        // The touch goes down on one frame and comes up on the next, so the game sees a press
        // followed by a release at the same point.
        Engine.Step();
        Engine.Touch(true, 540f, 1700f);
        Engine.Step();
        Engine.Touch(false, 540f, 1700f);
        // Waits until the rider has stopped waiting and is touching the ramp.
        Until(() => !Rider.waiting && Rider.onRamp);
    }

    static void Until(Func<bool> condition)
    {
        // The condition is checked before each step, so a condition that already holds costs no
        // frames; at most 900 frames are stepped.
        for (int i = 0; i < 900 && !condition(); i++)
            Engine.Step();
        // The condition is checked once more, so a timeout fails the test here.
        Assert.True(condition());
    }

    /// <summary>Up the wall at the speed until the rider is past the coping.</summary>
    static void Launch(float speed)
    {
        // x 0.1 is just right of the boxes' edge at x 0, and y -0.5 is half a unit below the
        // coping.
        Rider.transform.position = new Vector3(0.1f, -0.5f, 0f);
        Body.velocity = new Vector2(0f, speed);
        // Ends on the first frame the rider has left the ramp, with no wait for the top of the
        // jump.
        Until(() => !Rider.onRamp);
    }

    /// <summary>Comes down onto the ramp, turned by the angle from straight.</summary>
    static void Land(float turn = 0f)
    {
        // The rider is placed 0.05 above the coping and moving down, so one step brings it onto
        // the ramp.
        Rider.transform.position = new Vector3(0.1f, 0.05f, 0f);
        Body.velocity = new Vector2(0f, -6f);
        // Snaps angleY to the nearest multiple of 180 before adding the turn: 200 gives 200/180 ≈
        // 1.11, rounds to 1, then 180 + turn. Math.Round rounds halves to even, so 90 becomes 0.
        Rider.angleY = (float)Math.Round(Rider.angleY / 180f) * 180f + turn;
        Rider.angleX = 0f;
        Engine.Step();
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", so the command reads, for example, "tap
    /// Board.RocketAir True".
    /// </summary>
    static void Trick(string method, bool on) { Program.Run("tap Board." + method + " " + on); }

    /// <summary>Rolling across the ramp at the speed: does the board push the rider on?</summary>
    static bool Pumps(float speed)
    {
        // y -3 keeps the rider well below the coping, on the ramp. After three steps, the board
        // counts as pushing only if the speed grew by more than 0.01.
        Rider.transform.position = new Vector3(0.1f, -3f, 0f);
        Body.velocity = new Vector2(speed, 0f);
        Engine.Step(3);
        return Body.velocity.x > speed + 0.01f;
    }

    /// <summary>The rider's blank character answers with the body and collider its art carries, on the
    /// Player layer.</summary>
    static void RiderBody()
    {
        // Puts the character on the Player layer with a kinematic Rigidbody, so the pickup and
        // piñata triggers can detect it.
        Rider.character.layer = LayerMask.NameToLayer("Player");
        Rider.character.GetComponent<Rigidbody>().isKinematic = true;
        Rider.character.GetComponent<CapsuleCollider>();
    }

    /// <summary>The trigger the art of a coin or piñata carries.</summary>
    static void Trigger(GameObject art) { art.GetComponent<SphereCollider>().isTrigger = true; }

    /// <summary>
    /// Spawns a pickup through GameState, then takes the last active Pickup at exactly that
    /// position and makes its art a trigger; Last throws if no pickup matches.
    /// </summary>
    static Pickup Coin(Vector3 position, int lane)
    {
        GameState.Instance.AddPickup(position, lane);
        Pickup coin = Engine.Components(typeof(Pickup)).Cast<Pickup>().Last(p => p.gameObject.activeSelf && p.transform.position == position);
        Trigger(coin.gameObject);
        return coin;
    }

    [Fact]
    public void TheBoardPumpsUpToItsSpeedWhichLandingsKeepBetweenTheMinimumAndTheBoardsMaximum()
    {
        // The first phase checks the camera and the starting speed, the second the speed after
        // tricked landings, and the third the speed after plain landings.
        Ride();
        Transform camera = GameState.Instance.mainCamera.transform;
        Engine.Step(60);
        // The camera height after the rider settles on the ramp, which a jump must raise by more
        // than one unit.
        float low = camera.position.y;
        Launch(10f);
        Engine.Step(30);
        Assert.True(camera.position.y > low + 1f);
        Land();
        // 5.9 is pushed and 6.1 is not, which places the starting top speed between the two.
        Assert.True(Pumps(5.9f));
        Assert.False(Pumps(6.1f));

        // Eighteen landings with RocketAir held through the air raise the top speed to between
        // 14.9 and 15.1 and light trail 1.
        Trick("RocketAir", true);
        for (int i = 0; i < 18; i++)
        {
            Launch(8f);
            Engine.Step(10);
            Land();
        }
        Assert.True(Pumps(14.9f));
        Assert.False(Pumps(15.1f));
        Assert.True(Rider.trails[1].activeSelf);

        // Eighteen landings with no trick bring the top speed down to between 4.9 and 5.1, with
        // every trail off.
        Trick("RocketAir", false);
        for (int i = 0; i < 18; i++)
        {
            Launch(8f);
            Engine.Step(10);
            Land();
        }
        Assert.True(Pumps(4.9f));
        Assert.False(Pumps(5.1f));
        Assert.DoesNotContain(Rider.trails, t => t.activeSelf);
        Assert.False(Rider.crashed);
        // The HUD score is the plain ToString of the score.
        Assert.Equal(Rider.score.ToString(), Hud.scoreText.text);
    }

    [Fact]
    public void AHeldTrickSpinsOrFlipsAndScoresItsDegreesTimesTheTrickAndSkaterMultipliers()
    {
        Ride();
        // Technique 2 on the selected skater is the source of the 1.4 factor checked below.
        GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).technique = 2;
        Launch(12f);
        float angleY = Rider.angleY;
        Trick("RocketAir", true);
        Engine.Step(30);

        Assert.NotEqual(angleY, Rider.angleY);
        Assert.True(Rider.currentTrickAngleTotal > 90f);
        // Jump score is the angle total times the trick factor 1.5 times the skater factor 1.4,
        // equal after rounding to one decimal: 120 degrees gives 120 × 1.5 × 1.4 = 252.
        Assert.Equal(Rider.currentTrickAngleTotal * 1.5f * 1.4f, Rider.jumpScore, 1f);
        Assert.True(Hud.trickInfo.activeSelf);
        Assert.Equal("1.5x", Hud.trickMultiplier.text);
        // The HUD rounds the jump score up to a multiple of 15: 252 / 15 = 16.8, ceiling 17, shown
        // as 255.
        Assert.Equal((Mathf.CeilToInt(Rider.jumpScore / 15f) * 15).ToString(), Hud.trickScore.text);

        Trick("RocketAir", false);
        // NoseGrabFront leaves angleY unchanged and moves angleX, so it flips rather than spins.
        Trick("NoseGrabFront", true);
        angleY = Rider.angleY;
        Engine.Step(10);
        Assert.Equal(angleY, Rider.angleY);
        Assert.NotEqual(0f, Rider.angleX);
    }

    [Fact]
    public void ACleanLandingAddsTheJumpScoreRatedByTheShareOfTheAirTimeSpentInTricks()
    {
        Ride();
        Trick("RocketAir", true);
        Launch(8f);
        Engine.Step(20);
        // The same rounding up to 15s as the HUD; the first landing must add exactly this to a
        // score of zero.
        int jump = Mathf.CeilToInt(Rider.jumpScore / 15f) * 15;
        Land();
        Assert.True(jump > 0);
        Assert.Equal(jump, (int)Rider.score);
        // RocketAir held through the whole air rates 150%.
        Assert.Equal("EPIC! (150%)\nSPEED UP!", Hud.landingText.text);
        Trick("RocketAir", false);

        Trick("MethodAir", true);
        Launch(8f);
        Engine.Step(20);
        Land();
        // MethodAir held through the whole air rates 100%.
        Assert.Equal("AMAZING! (100%)\nSPEED UP!", Hud.landingText.text);
        Trick("MethodAir", false);

        // The trick is held for about half of the frames in the air, so the rating only has to
        // start with a 5.
        Launch(8f);
        Trick("MethodAir", true);
        Engine.Step(10);
        Trick("MethodAir", false);
        Engine.Step(10);
        Land();
        Assert.StartsWith("OK (5", Hud.landingText.text);

        // No trick at all rates 0% and slows the board, but the landing still does not crash.
        Launch(8f);
        Engine.Step(20);
        Land();
        Assert.Equal("MEH! (0%)\nSPEED DOWN!", Hud.landingText.text);
        Assert.False(Rider.crashed);
    }

    [Fact]
    public void ATurnedLandingOrAFingerOnTheScreenCrashes()
    {
        Ride();
        Launch(8f);
        Engine.Step(20);
        // Lands 60 degrees away from straight, which crashes, and the run then reaches GameOver.
        Land(60f);
        Assert.True(Rider.crashed);
        Until(() => GameState.currentGameState == gameState.GameOver);

        Program.Run("tap UIGameOver.ButtonPlay");
        DropIn();
        Assert.False(Rider.crashed);
        Launch(8f);
        // The finger goes down in the air and is never released, so it is still on the screen at
        // the landing.
        Engine.Touch(true, 540f, 1700f);
        Land();
        Assert.True(Rider.crashed);
    }

    [Fact]
    public void ASecondTrickInTheSameJumpGrowsTheMultiplierAndTheStreak()
    {
        Ride();
        Launch(12f);
        Trick("MethodAir", true);
        // Holds the first trick until at least half a turn has built up, so switching to a second
        // trick then counts toward the multiplier.
        Until(() => Rider.currentTrickAngleTotal >= 180f);
        Trick("MethodAir", false);
        Trick("RocketAir", true);
        // The second trick in the jump raises the multiplier to 2.5.
        Assert.Equal(2.5f, Rider.jumpMultiplier);
        Engine.Step();
        Assert.True(Hud.hypeInfo.activeSelf);
        Trick("RocketAir", false);
        Assert.Equal(1, Rider.currentStreak);

        // less than half a spin: the hype bar refills, the multiplier stays
        Trick("TailGrab", true);
        Assert.Equal(2.5f, Rider.jumpMultiplier);
        Trick("TailGrab", false);
        // A trick counts toward the streak even when it adds nothing to the multiplier.
        Assert.Equal(2, Rider.currentStreak);

        Land();
        // After the landing the current streak falls back to 0, while longestStreak keeps the 2
        // reached.
        Until(() => Rider.currentStreak == 0);
        Assert.Equal(2, Rider.longestStreak);
        Assert.False(Hud.hypeInfo.activeSelf);
        Assert.False(Rider.crashed);
    }

    [Fact]
    public void AHandPlantOrGrindAtTheCopingGivesAHundredPointsAndTooFarFromItCrashes()
    {
        Ride();
        int lane = Rider.activeLane;
        // y -0.6, moving up at 3, puts the rider just below the coping, close enough for a hand
        // plant.
        Rider.transform.position = new Vector3(0.1f, -0.6f, 0f);
        Body.velocity = new Vector2(0f, 3f);
        Engine.Step();
        Trick("HandPlant", true);
        Engine.Step(90);
        Assert.Equal(100, (int)Rider.score);
        // After 90 frames the hand plant is over: 100 points and no current trick.
        Assert.Equal(0, Rider.currentTrick);

        Rider.transform.position = new Vector3(0.1f, -0.6f, 0f);
        Body.velocity = new Vector2(0f, 3f);
        Engine.Step();
        Trick("Grind", true);
        Engine.Step(120);
        Assert.Equal(200, (int)Rider.score);
        // The grind adds another 100 and moves the rider down one lane.
        Assert.Equal(lane - 1, Rider.activeLane);
        Assert.False(Rider.crashed);

        // At y -5 the rider is too far from the coping, and the hand plant crashes at once.
        Rider.transform.position = new Vector3(0.1f, -5f, 0f);
        Body.velocity = new Vector2(0f, 3f);
        Engine.Step();
        Trick("HandPlant", true);
        Assert.True(Rider.crashed);
    }

    [Fact]
    public void ASwipeMovesTheRiderToTheNextLaneAndOnlyItsCollidersStayOn()
    {
        Ride();
        int lane = Rider.activeLane;
        // The touch moves from y 1500 to y 1700 on the screen before lifting, which moves the
        // rider up one lane.
        Engine.Touch(true, 540f, 1500f);
        Engine.Step();
        Engine.Touch(true, 540f, 1700f);
        Engine.Step();
        Engine.Touch(false, 540f, 1700f);
        Engine.Step();

        Assert.Equal(lane + 1, Rider.activeLane);
        RampLane[] lanes = Rider.ramp.lanes;
        for (int i = 0; i < lanes.Length; i++)
            Assert.All(lanes[i].GetComponentsInChildren<Collider2D>(true), c => Assert.Equal(i == lane + 1, c.enabled));
        Assert.True(Rider.onRamp);
    }

    [Fact]
    public void ACoinIsTakenInTheRidersLaneOrFromTheAirAndCountsForTheChallenge()
    {
        Ride();
        RiderBody();
        Data data = GameState.Instance.data;
        // Clearing the list makes the copied challenge, with target 50, the only one at index 0.
        data.activeChallenges.Clear();
        data.activeChallenges.Add(new Data.Challenge(data.GetChallenge(0)) { targetValue = 50 });
        int coins = GameState.Instance.coinsCount;

        Engine.Step(190);
        // After 190 frames exactly one pickup is active, and it must lie in a lane other than the
        // rider's.
        Pickup spawned = Engine.Components(typeof(Pickup)).Cast<Pickup>().Single(p => p.gameObject.activeSelf);
        Assert.NotEqual(Rider.activeLane, spawned.lane);

        // A coin at the rider's position but in the other lane is not taken.
        Coin(Rider.transform.position, spawned.lane);
        Engine.Step(2);
        Assert.Equal(0, Rider.pickups);
        Pickup coin = Coin(Rider.transform.position, Rider.activeLane);
        Engine.Step(2);
        Assert.Equal(1, Rider.pickups);
        // A taken coin hides its model and shows its particle effect.
        Assert.False(coin.model.activeSelf);
        Assert.True(coin.particle.gameObject.activeSelf);

        // This coin sits 3 units up, in the other lane, and is still taken on the way up.
        Coin(new Vector3(0.1f, 3f, 0f), spawned.lane);
        Launch(10f);
        Until(() => Body.velocity.y < 0f);
        Assert.Equal(2, Rider.pickups);
        Assert.Equal(coins + 2, GameState.Instance.coinsCount);
        // Both coins count toward the challenge and the coin total.
        Assert.Equal(2f, data.activeChallenges[0].currentValue);
    }

    [Fact]
    public void APinataHitInARunCountsOnceAndItsScreenFollowsTheRun()
    {
        Boot();
        GameState.Instance.tutorialComplete = true;
        GameState.Instance.gamesPlayed = 2;
        // A piñata time one minute in the past, with two games played, makes the piñata available,
        // as the next line asserts.
        GameState.Instance.pinataTime = DateTime.UtcNow.AddMinutes(-1);
        Walls();
        Assert.True(Rider.gPinataAvailable);
        Trigger(Rider.pinata);
        Play();
        RiderBody();
        int count = GameState.Instance.pinataCount;

        Launch(13f);
        Until(() => GameState.Instance.pickedUpPinata);
        Assert.Equal(count + 1, GameState.Instance.pinataCount);
        Assert.True(UI.UIPinataNotification.activeSelf);
        // The rider lands to end the first jump, so the next launch is a new jump that meets the
        // piñata again.
        Land();

        Engine.Step(2);
        // The piñata is shown again, but a second hit in the same run leaves the count unchanged.
        Rider.pinata.SetActive(true);
        Launch(13f);
        Until(() => Body.velocity.y < 0f);
        Assert.Equal(count + 1, GameState.Instance.pinataCount);

        // A run with a piñata hit ends on the Pinata screen.
        Rider.Crash();
        Until(() => GameState.currentGameState == gameState.Pinata);
    }

    [Fact]
    public void TheTutorialIsReplayedAfterARunOfFewerThanFourJumpsAndCompleteAfterFour()
    {
        Boot();
        Walls();
        Program.Run("tap UIMainMenu.ButtonPlay");
        Engine.Step();
        Assert.True(Hud.tutorialSteps[0].activeSelf);
        Program.Run("tap UIGame.TutorialButtonPressed");
        Until(() => !Rider.waiting && Rider.onRamp);
        Launch(12f);
        // The tutorial freezes time at each step it shows; Until keeps stepping until that
        // happens.
        Until(() => Time.timeScale == 0f);
        Assert.True(Hud.tutorialSteps[1].activeSelf);
        Engine.Touch(true, 540f, 1700f);
        Trick("FrontsideAir", true);
        Until(() => Time.timeScale == 0f);
        Assert.True(Hud.tutorialSteps[3].activeSelf);
        // Releasing the finger and the trick, then the tutorial button, resumes the run for the
        // landing.
        Engine.Touch(false, 540f, 1700f);
        Trick("FrontsideAir", false);
        Program.Run("tap UIGame.TutorialButtonPressed");
        Land();
        Launch(8f);
        Assert.True(Hud.tutorialSteps[4].activeSelf && Hud.UITutorial.activeSelf);
        Land();
        Assert.False(Hud.UITutorial.activeSelf);
        // Third jump of this run; a crash after fewer than four jumps replays the tutorial.
        Launch(8f);
        Land();
        Rider.Crash();
        Until(() => Hud.UITutorial.activeSelf);
        Assert.Equal(1, GameState.Instance.tutorialTries);
        // The replay shows step 0 again with the try-again text, and the rider waiting.
        Assert.True(Hud.tutorialSteps[0].activeSelf && Hud.tryAgainText.activeSelf && Rider.waiting);
        Assert.False(GameState.Instance.tutorialComplete);

        Program.Run("tap UIGame.TutorialButtonPressed");
        Until(() => !Rider.waiting && Rider.onRamp);
        // Four jumps in the second try, so the crash below completes the tutorial.
        for (int i = 0; i < 4; i++)
        {
            Launch(8f);
            Land();
        }
        Assert.False(Rider.crashed);
        Rider.Crash();
        Until(() => GameState.Instance.tutorialComplete);
        Until(() => GameState.currentGameState == gameState.GameOver);
    }

    [Fact]
    public void TheTrickTipsShowOnceAndTheirDoneFlagsSurviveARestart()
    {
        Boot();
        GameState.Instance.tutorialComplete = true;
        // Only the trick at index 1 is unlocked, so the new-trick tip appears in the air.
        GameState.Instance.data.tricks[1].unlocked = GameState.Instance.data.tricks[1].activated = true;
        Walls();
        Play();
        Launch(12f);
        Until(() => Hud.stepNewTrick.activeSelf);
        // The tip freezes time until the trick is pressed.
        Assert.Equal(0f, Time.timeScale);
        Trick("MethodAir", true);
        Assert.True(GameState.Instance.trickTutorialComplete);
        Assert.False(Hud.stepNewTrick.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Trick("MethodAir", false);

        // A second unlocked trick brings up the combine tip when the next run starts.
        GameState.Instance.data.tricks[2].unlocked = GameState.Instance.data.tricks[2].activated = true;
        Rider.Crash();
        Until(() => GameState.currentGameState == gameState.GameOver);
        Program.Run("tap UIGameOver.ButtonPlay");
        Engine.Step();
        Assert.True(Hud.stepCombineTricks.activeSelf);
        Trick("TailGrab", true);
        Assert.True(GameState.Instance.trickCombineTutorialComplete);
        // Quitting and booting again shows that both done flags persist across a restart and stop
        // the combine tip from returning.
        Engine.Quit();

        Boot();
        Assert.True(GameState.Instance.trickTutorialComplete);
        Assert.True(GameState.Instance.trickCombineTutorialComplete);
        Program.Run("tap UIMainMenu.ButtonPlay");
        Engine.Step();
        Assert.False(Hud.stepCombineTricks.activeSelf);
    }
}
