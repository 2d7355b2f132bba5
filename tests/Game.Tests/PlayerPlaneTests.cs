/*
 * Drives the player's plane in British mission 1 through the game's own input path and checks what
 * each part does with it. Each test loads the mission with Play.Mission and feeds simulated
 * touches, tilt, axes, keys, joystick names and UI events. It advances time with Program.RunFrames
 * or Program.RunUntil and then asserts on the input manager, movement, maneuvers, health and UI
 * views. The static helpers look up the input manager, the player plane and its components on
 * every access, so they only work once a mission is loaded. Most checks depend on exact frame
 * counts, because an input change reaches the input manager only after frames run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using A = PlayerInputAxisType;
using B = PlayerInputButtonType;
using P = PlayerInputType;
using S = PlayerInputButtonState;

/// <summary>The player's plane in a mission of the example (British mission 1).</summary>
public class PlayerPlaneTests : GameTest
{
    /// <summary>
    /// Records every input type it is told about, in order, so a test can check both which changes
    /// were announced and how many.
    /// </summary>
    class InputListener : IInputMethodChangedListener
    {
        public readonly List<P> heard = new List<P>();
        public void OnInputMethodChanged(P _newType) { heard.Add(_newType); }
    }

    /// <summary>
    /// Read on every access rather than cached, so it always gives the instance that belongs to the
    /// mission now loaded.
    /// </summary>
    static PlayerInputManager Inputs { get { return PlayerInputManager.Instance; } }
    /// <summary>
    /// Taken from CoreScene.Last each time. When ResetPlayer or a reload follows, the helpers below
    /// read whatever object is stored there by then.
    /// </summary>
    static GameObject Player { get { return CoreScene.Last.playerPlane; } }

    static PlaneMovementController Move { get { return Player.GetComponent<PlaneMovementController>(); } }

    static HealthController Health { get { return Player.GetComponent<HealthController>(); } }

    /// <summary>
    /// Runs whole frames. Touch, axis and key changes made between calls are read during these
    /// frames, not when they are set.
    /// </summary>
    static void Frames(int _n) { Program.RunFrames(_n); }

    /// <summary>
    /// Reads the value the input manager has settled on, not the raw touch or tilt, so it changes
    /// only after frames run.
    /// </summary>
    static float AxisX { get { return Inputs.GetAxisState(A.HORIZONTAL_MOVEMENT); } }
    static float AxisY { get { return Inputs.GetAxisState(A.VERTICAL_MOVEMENT); } }

    /// <summary>The left thumb lands and pushes the floating joystick fully right.</summary>
    static void FullRight()
    {
        Input.SetTouches(new Touch(0, new Vector2(300f, 300f)));
        Frames(2);
        Input.SetTouches(new Touch(0, new Vector2(300f + 400f / GameSettings.Instance.ControlSensitivity, 300f)));
    }

    static void Fire(bool _down)
    {
        // Uses pointer events at (0, 0) on the shoot button of the last core scene. The held state
        // is read by the input manager only in later frames.
        if (_down) CoreScene.Last.shootButton.OnPointerDown(At(0f, 0f));
        else CoreScene.Last.shootButton.OnPointerUp(At(0f, 0f));
    }

    static void Hurt(HealthController _health, int _damage, GameObject _shooter)
    {
        // Applies damage at the target's own position with an upward direction. The last three
        // arguments are always passed as 0f, true, false.
        _health.Damage(_damage, _shooter, _health.transform.position, Vector3.up, 0f, true, false);
    }

    static PointerEventData At(float _x, float _y) { return new PointerEventData(new Vector2(_x, _y)); }

    /// <summary>Pause, options, a tab (after a change), back, resume.</summary>
    static void ChooseInput(System.Func<UIControlsPageController, Button> _tab)
    {
        CoreObjects core = CoreScene.Last;
        core.pauseButton.Click();
        Frames(2);
        core.optionsButton.Click();
        Frames(2);
        // FindObjectOfType finds only active objects, so this lookup depends on the options screen
        // having opened in the frames before.
        _tab(Object.FindObjectOfType<UIControlsPageController>()).Click();
        Frames(2);
        core.optionsBackButton.Click();
        Frames(2);
        core.resumeButton.Click();
        Frames(2);
    }

    /// <summary>
    /// The touch, tilt and controller implementations sit as components on the same object as the
    /// input manager.
    /// </summary>
    static T Impl<T>() where T : Component { return Inputs.GetComponent<T>(); }

    [Fact]
    public void ChosenInputMethodIsActiveShownHeardAndSaved()
    {
        Play.Mission("B", 1);
        InputListener listener = new InputListener();
        // Registering reports the current type at once: the list already holds TOUCH before
        // anything is chosen.
        Inputs.AddInputMethodChangedListener(listener);
        Assert.Equal(new[] { P.TOUCH }, listener.heard);
        // Both canvases are captured before switching, so the test can check that one turns on and
        // the other turns off.
        GameObject touchCanvas = Impl<TouchInputImplementation>().InputCanvas, tiltCanvas = Impl<TiltInputImplementation>().InputCanvas;
        RectTransform throttle = Impl<TouchInputImplementation>().uIThrottleController.GetComponent<RectTransform>();
        Assert.True(touchCanvas.activeSelf);
        // With touch the throttle sits at x = 1800. Choosing tilt moves it to 120.
        Assert.Equal(1800f, throttle.anchoredPosition.x);

        ChooseInput(c => c.tiltInput.optionsButton);
        Assert.Equal(P.TILT, Inputs.ActiveInputType());
        // The choice is saved in PlayerPrefs under "InputType" as the type's name.
        Assert.Equal("TILT", PlayerPrefs.GetString("InputType"));
        Assert.True(tiltCanvas.activeSelf);
        Assert.False(touchCanvas.activeSelf);
        Assert.Equal(120f, throttle.anchoredPosition.x);   // tilt: throttle on the left
        Assert.Contains(P.TILT, listener.heard);

        // Two choices in one frame: only the first is taken (the rest of that frame is ignored)
        listener.heard.Clear();
        // CONTROLLER takes effect and is announced. TOUCH in the same frame is dropped: it is
        // neither heard nor active. After one frame the same call works.
        Inputs.SetActiveImplementation(P.CONTROLLER);
        Inputs.SetActiveImplementation(P.TOUCH);
        Assert.Equal(new[] { P.CONTROLLER }, listener.heard);
        Assert.Equal(P.CONTROLLER, Inputs.ActiveInputType());
        Frames(1);
        Inputs.SetActiveImplementation(P.TOUCH);
        Assert.Equal(P.TOUCH, Inputs.ActiveInputType());
        Assert.True(touchCanvas.activeSelf);
    }

    [Fact]
    public void JoystickGivesAxesWithDeadZoneAndSensitivity()
    {
        Play.Mission("B", 1);
        UIJoystickController stick = Impl<TouchInputImplementation>().joystickController;
        float sensitivity = GameSettings.Instance.ControlSensitivity;
        // Floating: the thumb's landing point is the centre
        Input.SetTouches(new Touch(0, new Vector2(300f, 300f)));
        Frames(2);
        Assert.Equal(0f, AxisX);
        // An offset of 4/sensitivity units gives a scaled offset of 4, which still reads 0.
        Input.SetTouches(new Touch(0, new Vector2(300f + 4f / sensitivity, 300f)));   // inside the dead zone
        Frames(2);
        Assert.Equal(0f, AxisX);
        // The touch moves down by (0.5*65 + 5)/sensitivity units, a scaled offset of 37.5. The
        // axis reads -0.5, and the knob image sits at y = -16.25.
        Input.SetTouches(new Touch(0, new Vector2(300f, 300f - (0.5f * 65f + 5f) / sensitivity)));
        Frames(2);
        Assert.Equal(-0.5f, AxisY, 3);
        Assert.Equal(-16.25f, stick.joystickDisplay.anchoredPosition.y, 2);   // knob moved half its way
        // A scaled offset of 400 reads 1, not more. The vertical axis stays 0 because the move is
        // purely horizontal.
        Input.SetTouches(new Touch(0, new Vector2(300f + 400f / sensitivity, 300f)));
        Frames(2);
        Assert.Equal(1f, AxisX, 3);   // clamped
        Assert.Equal(0f, AxisY, 3);
        // Let go: the knob springs back
        Input.SetTouches();
        // With no touches, 60 frames bring the axis back to 0.
        Frames(60);
        Assert.Equal(0f, AxisX, 3);
        // Fire held by finger 0, the stick by finger 1; fire lifted: the stick's finger is now the first touch
        Input.SetTouches(new Touch(0, new Vector2(1700f, 300f)), new Touch(1, new Vector2(300f, 300f)));
        Frames(2);
        Input.SetTouches(new Touch(1, new Vector2(300f + 400f / sensitivity, 300f)));
        Frames(2);
        Assert.Equal(1f, AxisX, 3);
        Input.SetTouches();

        // Fixed joystick (options toggle): the centre stays where the stick is drawn
        ChooseInput(c => { c.contextFixedJoystick.isOn = true; return c.touchInput.optionsButton; });
        Assert.True(GameSettings.Instance.FixedJoystick);
        // In fixed mode the centre is the drawn position of joystickParent. A touch to its left by
        // the same 37.5 scaled units reads -0.5, and the parent does not move to the touch.
        Vector2 centre = stick.joystickParent.transform.position;
        Input.SetTouches(new Touch(0, centre + new Vector2(-(0.5f * 65f + 5f) / sensitivity, 0f)));
        Frames(2);
        Assert.Equal(-0.5f, AxisX, 3);
        Assert.Equal(centre, (Vector2)stick.joystickParent.transform.position);
    }

    [Fact]
    public void TiltFromTheNeutralSetByTheFirstTouch()
    {
        Play.Mission("B", 1);
        ChooseInput(c => c.tiltInput.optionsButton);
        TiltController tilt = Impl<TiltInputImplementation>().tiltController;
        // This holding, with x = 0, becomes level at the first touch. Later readings are measured
        // from it.
        Input.SetAcceleration(new Vector3(0f, -0.5f, -0.866f));
        Input.SetTouches(new Touch(0, new Vector2(1000f, 500f)));   // first touch: this is level
        Frames(3);
        Input.SetTouches();
        Assert.Equal(0f, AxisY, 2);
        Input.SetAcceleration(new Vector3(0.2f, -0.5f, -0.843f));   // tilted right a little
        Frames(2);   // the input reads the tilt a frame late
        // The first reading after the change must be positive but below 30% of the settled value,
        // which shows the tilt is smoothed over frames.
        float first = AxisX;
        Frames(60);
        float settled = AxisX;
        Assert.InRange(first, 0.001f, settled * 0.3f);   // smoothed
        // The neutral had x = 0, so the settled axis follows the new x directly. (0.2, -0.5,
        // -0.843) normalised has x ≈ 0.1999, so the expected value is about 0.8 × sensitivity,
        // capped at 1.
        float expected = new Vector3(0.2f, -0.5f, -0.843f).normalized.x * GameSettings.Instance.ControlSensitivity * 4f;
        Assert.Equal(Mathf.Min(expected, 1f), settled, 2);
        // With x = 0.9 the value is far over the cap, and after 90 frames it reads exactly 1.
        Input.SetAcceleration(new Vector3(0.9f, -0.3f, -0.3f));   // far over: clamped
        Frames(90);
        Assert.Equal(1f, AxisX, 2);
        // Reset tilt: the next touch takes the new holding as level
        tilt.GetComponentInChildren<Button>().Click();
        Input.SetTouches(new Touch(0, new Vector2(1000f, 500f)));
        Frames(90);
        Assert.Equal(0f, AxisX, 2);
    }

    [Fact]
    public void SwipesGiveDodgesAndButtonsAreHeldWhileTouched()
    {
        Play.Mission("B", 1);
        UISwipeController swipe = Impl<TouchInputImplementation>().swipeController;
        // A move of (60, 20) is too short to count as a swipe, so none of the dodge buttons is
        // held.
        swipe.OnPointerDown(At(900f, 500f));
        swipe.OnPointerUp(At(960f, 520f));   // too short: no swipe
        // The loop walks the enum from DODGE_LEFT to DODGE_DOWN, so it covers every value between
        // those two in declaration order.
        for (B dodge = B.GAMEPLAY_DODGE_LEFT; dodge <= B.GAMEPLAY_DODGE_DOWN; dodge++)
            Assert.False(Inputs.IsButtonHeld(dodge));
        swipe.OnPointerDown(At(900f, 500f));
        // A move of (-200, 60) is mostly to the left, and the left dodge is down at once, with no
        // frame run. Three frames later it is idle again, so a swipe gives a single press.
        swipe.OnPointerUp(At(700f, 560f));
        Assert.True(Inputs.IsButtonDown(B.GAMEPLAY_DODGE_LEFT));
        Frames(3);
        Assert.True(Inputs.IsButtonIdle(B.GAMEPLAY_DODGE_LEFT));
        swipe.OnPointerDown(At(900f, 500f));
        // A move of (20, -200) is mostly downward in screen coordinates, so the down dodge is
        // pressed.
        swipe.OnPointerUp(At(920f, 300f));
        Assert.True(Inputs.IsButtonDown(B.GAMEPLAY_DODGE_DOWN));

        TouchInputHoldableButton shoot = CoreScene.Last.shootButton;
        // The press is reported as DOWN on the first frame and HELD on the next. After release it
        // is UP one frame later and IDLE two frames after that.
        shoot.OnPointerDown(At(0f, 0f));
        Frames(1);
        Assert.Equal(S.DOWN, shoot.GetButtonState());
        Frames(1);
        Assert.Equal(S.HELD, shoot.GetButtonState());
        Frames(1);
        Assert.True(Inputs.IsButtonHeld(B.GAMEPLAY_SHOOT));
        shoot.OnPointerUp(At(0f, 0f));
        Frames(1);
        Assert.Equal(S.UP, shoot.GetButtonState());
        Frames(2);
        Assert.Equal(S.IDLE, shoot.GetButtonState());
        Assert.False(Inputs.IsButtonHeld(B.GAMEPLAY_SHOOT));

        // Squad and pause held on the touch canvas; a swipe begun on a squad area (slid off it) still dodges
        TouchInputHoldableButton[] held = Impl<TouchInputImplementation>().buttonControllers;
        // Picks the left squad button out of the touch canvas's holdable buttons by its
        // buttonType.
        TouchInputHoldableButton squad = System.Array.Find(held, b => b.buttonType == B.GAMEPLAY_SQUAD_LEFT);
        UIPointerEventForwarder forwarder = squad.GetComponent<UIPointerEventForwarder>();
        // Both the button and its forwarder get the press, because pointer events are called on
        // each object directly here.
        squad.OnPointerDown(At(100f, 600f));
        forwarder.OnPointerDown(At(100f, 600f));
        Frames(3);
        Assert.True(Inputs.IsButtonHeld(B.GAMEPLAY_SQUAD_LEFT));
        // The pointer leaves the squad area and lifts 200 units to the right of where it landed.
        // The forwarder's pointer-up alone turns that into a right dodge, down at once.
        forwarder.OnPointerExit(At(300f, 600f));
        squad.OnPointerUp(At(300f, 600f));
        forwarder.OnPointerUp(At(300f, 600f));
        Assert.True(Inputs.IsButtonDown(B.GAMEPLAY_DODGE_RIGHT));
        // Pressing the pause button on the touch canvas pauses the game within three frames.
        System.Array.Find(held, b => b.buttonType == B.GAMEPLAY_PAUSE).OnPointerDown(At(1850f, 1020f));
        Frames(3);
        Assert.True(GameManager.Instance.IsGamePaused());
    }

    [Fact]
    public void ThrottleSetsSpeedSnapsByQuartersAndDriftsToIdle()
    {
        Play.Mission("B", 1);
        UIThrottleController throttle = Impl<TouchInputImplementation>().uIThrottleController;
        PlaneParameters plane = Move.GetPlaneParameters();
        // With the plane level there is no pitch adjustment, so speeds can be compared with the
        // plane parameters exactly.
        Player.transform.rotation = Quaternion.identity;   // level: no pitch adjustment
        // A finger on the throttle stops it from drifting, so set values hold until the pointer
        // lifts.
        throttle.OnPointerDown(At(0f, 0f));
        throttle.SetThrottleValue(1f);
        Frames(1);
        Assert.Equal(1f, Player.GetComponent<PlaneSpeedController>().SpeedMod);
        Assert.Equal(plane.maxMoveSpeed, plane.currentMoveSpeed, 2);
        throttle.SetThrottleValue(0.3f);
        // The values checked here map throttle to speed as follows: 1 gives maxMoveSpeed, 0.5
        // gives startMoveSpeed, and 0.25 gives the midpoint of startMoveSpeed and minMoveSpeed.
        throttle.OnPointerUp(At(0f, 0f));   // let go at 0.3: snaps to the quarter 0.25, the new idle
        Frames(30);
        Assert.Equal(0.25f, throttle.slider.value);
        Assert.Equal((plane.startMoveSpeed + plane.minMoveSpeed) / 2f, plane.currentMoveSpeed, 2);
        throttle.OnPointerDown(At(0f, 0f));
        throttle.SetThrottleValue(0.6f);
        // On release 0.6 snaps to 0.5, which also becomes the value it drifts back to.
        throttle.OnPointerUp(At(0f, 0f));   // 0.6 is nearer 0.5
        Frames(1);
        Assert.Equal(0.5f, throttle.slider.value);
        Assert.Equal(plane.startMoveSpeed, plane.currentMoveSpeed, 2);
        // With no finger down the value moves toward 0.5 over frames. After one frame it is
        // between 0.51 and 0.79, and after 60 more it is exactly 0.5.
        throttle.SetThrottleValue(0.8f);   // set without a finger on it: drifts back to idle
        Frames(1);
        Assert.InRange(throttle.slider.value, 0.51f, 0.79f);
        Frames(60);
        Assert.Equal(0.5f, throttle.slider.value);
        // Nose down: faster than the throttle alone
        Player.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
        Frames(1);
        Assert.True(plane.currentMoveSpeed > plane.startMoveSpeed);
    }

    [Fact]
    public void GamepadButtonsAxesThrottleAndLostPad()
    {
        // The pad name is set before loading, so a controller is present when the mission starts.
        Input.SetJoystickNames("Gamepad");
        Play.Mission("B", 1);
        ChooseInput(c => c.gamepadInput.optionsButton);
        Assert.Equal(P.CONTROLLER, Inputs.ActiveInputType());
        // Axis 1 passes through unchanged (0.6). Axis 2 is bound inverted, so 0.5 reads -0.5.
        // JoystickButton7 is the default shoot binding, the "7" restored by ResetControls below.
        Input.SetAxis("joystick_axis_1", 0.6f);
        Input.SetAxis("joystick_axis_2", 0.5f);   // bound inverted
        Input.SetKey(KeyCode.JoystickButton7, true);
        Frames(2);
        Assert.Equal(0.6f, AxisX);
        Assert.Equal(-0.5f, AxisY);
        Assert.True(Inputs.IsButtonHeld(B.GAMEPLAY_SHOOT));
        Input.SetKey(KeyCode.JoystickButton7, false);
        UIThrottleController throttle = Impl<ControllerInputImplementation>().uIThrottleController;
        float before = throttle.GetThrottleValue();
        // Axis 6 at 1 raises the throttle over 20 frames. After release the raised value stays,
        // and it is the value reported on the SPEED_MODIFIER axis.
        Input.SetAxis("joystick_axis_6", 1f);   // speed up (a trigger held past 0.9)
        Frames(20);
        Input.SetAxis("joystick_axis_6", 0f);
        Frames(20);
        Assert.True(throttle.GetThrottleValue() > before + 0.1f);   // and it stays: no snapping on a pad
        Assert.Equal(throttle.GetThrottleValue(), Inputs.GetAxisState(A.SPEED_MODIFIER));

        // The pad is lost: time stops and the notice shows; the player chooses to ignore it
        GameObject notice = Impl<ControllerInputImplementation>().disconnectedDisplay;
        // An empty name list counts as the pad lost. Within the wait limit the notice shows and
        // time stops.
        Input.SetJoystickNames();
        Assert.True(Program.RunUntil(() => notice.activeSelf, 5f, null));
        Assert.Equal(0f, Time.timeScale);
        // When the pad returns, the notice hides and time runs again, with no click needed.
        Input.SetJoystickNames("Gamepad");   // it comes back: time runs again; then it is lost again
        Assert.True(Program.RunUntil(() => !notice.activeSelf && Time.timeScale > 0f, 5f, null));
        Input.SetJoystickNames();
        Assert.True(Program.RunUntil(() => notice.activeSelf, 5f, null));
        // Choosing to ignore the notice hides it at once, stores 1 under
        // "ignore_controller_disconnect" and restarts time.
        notice.GetComponentInChildren<Button>().Click();
        Assert.False(notice.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("ignore_controller_disconnect"));
        Assert.True(Time.timeScale > 0f);
    }

    [Fact]
    public void RecordedButtonsAndAxesReplaceBindingsAndAreSaved()
    {
        Input.SetJoystickNames("Gamepad");
        Play.Mission("B", 1);
        ChooseInput(c => c.gamepadInput.optionsButton);
        // The bullet-time default is "4". Recording JoystickButton4 for shoot takes it away from
        // bullet time, so no button is bound twice.
        Assert.Equal("4", Inputs.GetButtonBindingName(B.GAMEPLAY_BULLETTIME));
        Inputs.RecordButtonPress(B.GAMEPLAY_SHOOT);
        // While nothing is pressed, recording stays open across frames. One frame with the button
        // down ends it.
        Frames(2);   // nothing pressed yet: still recording
        Assert.True(Inputs.IsRecording());
        Input.SetKey(KeyCode.JoystickButton4, true);
        Frames(1);
        Input.SetKey(KeyCode.JoystickButton4, false);
        Assert.False(Inputs.IsRecording());
        Assert.Equal("4", Inputs.GetButtonBindingName(B.GAMEPLAY_SHOOT));
        Assert.NotEqual("4", Inputs.GetButtonBindingName(B.GAMEPLAY_BULLETTIME));   // clash cleared
        // The shoot binding is saved as the KeyCode's integer value.
        Assert.Equal((int)KeyCode.JoystickButton4, PlayerPrefs.GetInt("controller_shoot_button"));

        // A dodge recorded on an axis sets its pair on the other direction
        Inputs.RecordButtonPress(B.GAMEPLAY_DODGE_LEFT);
        // Recording left on axis 9 at -1 also binds right to the same axis. The negative side is
        // saved under "controller_left_dodge_neg".
        Input.SetAxis("joystick_axis_9", -1f);
        Frames(1);
        Input.SetAxis("joystick_axis_9", 0f);
        Assert.Equal("joystick_axis_9", Inputs.GetButtonBindingName(B.GAMEPLAY_DODGE_RIGHT));
        Assert.Equal(1, PlayerPrefs.GetInt("controller_left_dodge_neg"));
        Inputs.RecordAxisPress(A.HORIZONTAL_MOVEMENT);
        // The direction pushed while recording counts as positive, so -0.7 on axis 8 reads 0.7 on
        // AxisX. The value shows only after a second frame.
        Input.SetAxis("joystick_axis_8", -0.7f);   // pushed left: the axis reads inverted
        Frames(1);
        Assert.Equal("joystick_axis_8", PlayerPrefs.GetString("controller_horizontal_pureaxis"));
        Frames(1);
        Assert.Equal(0.7f, AxisX);
        Input.SetAxis("joystick_axis_8", 0f);

        // ResetControls brings back the defaults, such as "7" for shoot. LoadControls restores the
        // saved bindings, including the left dodge's axis and the horizontal axis's direction.
        Inputs.ResetControls();
        Assert.Equal("7", Inputs.GetButtonBindingName(B.GAMEPLAY_SHOOT));
        Inputs.LoadControls();
        Assert.Equal("4", Inputs.GetButtonBindingName(B.GAMEPLAY_SHOOT));
        Assert.Equal("joystick_axis_9", Inputs.GetButtonBindingName(B.GAMEPLAY_DODGE_LEFT));
        Input.SetAxis("joystick_axis_8", -0.7f);
        Frames(1);
        Assert.Equal(0.7f, AxisX);   // its direction kept too

        // A dodge pair recorded on the squad axis frees both of its directions
        Input.SetAxis("joystick_axis_8", 0f);
        // A dodge pair recorded on axis 5 takes that axis from the right squad binding, which no
        // longer reports "joystick_axis_5".
        Inputs.RecordButtonPress(B.GAMEPLAY_DODGE_UP);
        Input.SetAxis("joystick_axis_5", -1f);
        Frames(1);
        Assert.Equal("joystick_axis_5", Inputs.GetButtonBindingName(B.GAMEPLAY_DODGE_DOWN));
        Assert.NotEqual("joystick_axis_5", Inputs.GetButtonBindingName(B.GAMEPLAY_SQUAD_RIGHT));
    }

    [Fact]
    public void InputTurnsThePlaneShootsRollsAndTheDeadPlaneSpirals()
    {
        Play.Mission("B", 1);
        PlaneMovementController movement = Move;
        // A full-right stick reads -1 on the movement's y input. With the invert toggle on, the
        // same stick gives +1.
        FullRight();
        Frames(3);
        Assert.Equal(-1f, movement.GetInputValues().y, 2);
        Input.SetTouches();
        ChooseInput(c => { c.horizontalInvertToggle.isOn = true; return c.touchInput.optionsButton; });
        FullRight();
        Frames(3);
        Assert.Equal(1f, movement.GetInputValues().y, 2);   // inverted
        Input.SetTouches();

        PlaneManeuverController maneuvers = Player.GetComponent<PlaneManeuverController>();
        UISwipeController swipe = Impl<TouchInputImplementation>().swipeController;
        // A swipe 300 units to the right starts a roll, which also counts as a maneuver being
        // performed.
        swipe.OnPointerDown(At(900f, 500f));
        swipe.OnPointerUp(At(1200f, 500f));
        Frames(2);
        Assert.True(movement.IsRolling());
        Assert.True(maneuvers.IsPerforming());

        Assert.True(Program.RunUntil(() => !movement.IsRolling(), 10f, null));
        // The pro scheme is chosen after the roll ends. The next roll must wait for the maneuver
        // cool-down, which can take up to 30 in RunUntil's limit.
        ChooseInput(c => { c.controlSchemeToggle.isOn = true; return c.touchInput.optionsButton; });   // pro scheme
        Assert.True(Program.RunUntil(() => !maneuvers.GetIsCoolingDown(), 30f, null));
        swipe.OnPointerDown(At(900f, 500f));
        swipe.OnPointerUp(At(1200f, 500f));
        Frames(4);
        // A negative dot product between the plane's right vector and up means its right side has
        // dropped, so the pro scheme also rolls right.
        Assert.True(Vector3.Dot(Player.transform.rotation * new Vector3(1f, 0f, 0f), Vector3.up) < 0f);   // rolls right too
        Assert.True(Program.RunUntil(() => !movement.IsRolling(), 10f, null));
        // 1000 damage kills the plane. The movement controller is then disabled while the plane
        // loses height over 60 frames, and ResetPlayer turns it back on within two frames.
        Hurt(Health, 1000, null);
        float height = Player.transform.position.y;
        Frames(60);
        Assert.False(movement.enabled);   // crashing: the controller flies it down
        Assert.True(Player.transform.position.y < height);
        Player.GetComponent<PlayerInputController>().ResetPlayer();
        Frames(2);
        Assert.True(movement.enabled);   // flies on input again
    }

    [Fact]
    public void LoopFliesItsPathInvincibleThenCoolsDown()
    {
        Play.Mission("B", 1);
        PlaneManeuverController maneuvers = Player.GetComponent<PlaneManeuverController>();
        HealthController health = Health;
        UISwipeController swipe = Impl<TouchInputImplementation>().swipeController;
        swipe.OnPointerDown(At(900f, 300f));
        // A 400-unit upward swipe starts the loop. During it, movement is off, the crosshair is
        // hidden and 30 damage leaves health unchanged.
        swipe.OnPointerUp(At(900f, 700f));   // swipe up: loop
        Frames(2);
        Assert.True(maneuvers.IsPerforming());
        Assert.False(Move.enabled);
        Assert.False(maneuvers.crosshairDisplay.activeSelf);
        int hp = health.GetCurrentHealth();
        Hurt(health, 30, null);
        Assert.Equal(hp, health.GetCurrentHealth());
        // A second swipe during the loop does nothing
        swipe.OnPointerDown(At(900f, 500f));
        swipe.OnPointerUp(At(1200f, 500f));
        Frames(2);
        Assert.False(Move.IsRolling());
        // When the loop ends, cool-down begins, and the crosshair and movement come back. Once
        // cool-down finishes its percentage is at least 1, and damage counts again.
        Assert.True(Program.RunUntil(() => !maneuvers.IsPerforming(), 20f, null));
        Assert.True(maneuvers.GetIsCoolingDown());
        Assert.True(maneuvers.crosshairDisplay.activeSelf);
        Assert.True(Move.enabled);
        Assert.True(Program.RunUntil(() => !maneuvers.GetIsCoolingDown(), 30f, null));   // tutorial tips pause it
        Assert.True(maneuvers.GetCoolDownDurationAsPercent() >= 1f);
        Hurt(health, 30, null);
        Assert.Equal(hp - 30, health.GetCurrentHealth());
    }

    const AIPlaneType ENEMY = AIPlaneType.ENEMY, ALLY = AIPlaneType.ALLY;

    /// <summary>
    /// Takes the first active plane of the type, so the mission must have at least one active plane
    /// of that type.
    /// </summary>
    static AIPlaneEntity FirstOf(AIPlaneType _type) { return PlaneManager.Instance.GetActivePlanesOfType(_type)[0]; }

    [Fact]
    public void StickTurnsAndBanksThePlaneAndMovesItBySpeed()
    {
        Play.Mission("B", 1);
        PlaneMovementController movement = Move;
        float yaw = Player.transform.eulerAngles.y;
        Vector3 start = Player.transform.position;
        FullRight();
        Frames(15);
        // Wraps the change in yaw into the range from -180 to 180. For example, from 350 to 10
        // gives (10 - 350 + 540) % 360 - 180 = 20.
        float turned = (Player.transform.eulerAngles.y - yaw + 540f) % 360f - 180f;
        PlaneParameters plane = movement.GetPlaneParameters();
        // The upper bound allows at most turnSpeed/30 degrees in each of the 15 frames, plus 0.1.
        Assert.InRange(turned, 1f, 15f * plane.turnSpeed / 30f + 0.1f);   // right, at most turnSpeed
        Assert.NotEqual(0f, movement.rollTransform.localEulerAngles.z);   // banked
        // The distance covers 17 frames, the 2 inside FullRight plus 15, at between
        // minMoveSpeed/30 and maxMoveSpeed/30 per frame.
        Assert.InRange((Player.transform.position - start).magnitude, 17f * plane.minMoveSpeed / 30f, 17f * plane.maxMoveSpeed / 30f);
        Input.SetTouches();
    }

    [Fact]
    public void ShotsUseAmmoReloadWhenEmptyAndHitThePlaneAhead()
    {
        PlayerPrefs.SetInt("seenTutorials", -1);        // every tip seen: no tip slows time while firing
        Play.Mission("B", 1);
        PlaneShootingController guns = Player.GetComponent<PlaneShootingController>();
        AIPlaneEntity enemy = FirstOf(ENEMY);
        HealthController enemyHealth = enemy.GetComponent<HealthController>();
        int clip = guns.weapons[0].clipSize;
        Fire(true);
        // Holding fire empties the clip and starts a reload. While it reloads AttemptShot refuses,
        // and when it ends the ammo count is back to clipSize.
        Assert.True(Program.RunUntil(() => guns.weapons[0].isReloading, 20f, null));   // emptied the clip: reloads
        Fire(false);
        Assert.False(guns.AttemptShot(0));   // no shot while reloading
        Assert.True(Program.RunUntil(() => !guns.weapons[0].isReloading, 20f, null));
        Assert.Equal(clip, guns.GetAmmoCount(0));

        // An enemy just ahead of the guns is hit
        Frames(2);
        // The enemy is placed 30 units straight ahead with the player's heading.
        enemy.transform.position = Player.transform.position + Player.transform.forward * 30f;
        enemy.transform.rotation = Player.transform.rotation;
        int hp = enemyHealth.GetCurrentHealth();
        Fire(true);
        // The enemy is put back ahead each frame, for up to 90 frames, until the player is its
        // latest shooter, since allies may hit it first.
        for (int i = 0; i < 90 && enemyHealth.GetLatestShooter() != Player; i++)   // allies shoot at it too
        {
            enemy.transform.position = Player.transform.position + Player.transform.forward * 30f;
            Frames(1);
        }
        Fire(false);
        Assert.True(enemyHealth.GetCurrentHealth() < hp);
        Assert.Equal(Player, enemyHealth.GetLatestShooter());
    }

    [Fact]
    public void DamageTellsListenersInvincibilityIgnoresItRegenHealsZeroKills()
    {
        Play.Mission("B", 1);
        HealthController health = Health;
        AIPlaneEntity enemy = FirstOf(ENEMY);
        List<GameObject> hits = new List<GameObject>();
        health.AddOnHitListener(shooter => hits.Add(shooter));
        // 40 damage leaves 60, so the player starts at 100. The hit listener gets the shooter
        // once.
        Hurt(health, 40, enemy.gameObject);
        Assert.Equal(60, health.GetCurrentHealth());
        Assert.Equal(new[] { enemy.gameObject }, hits);
        // While invincible the damage is ignored and the listener is not called again.
        health.SetInvincible(true);
        Hurt(health, 40, enemy.gameObject);
        Assert.Equal(60, health.GetCurrentHealth());
        Assert.Single(hits);
        // Regen after the quiet time (kept invincible against the enemies): up to the next regen point (66 of 100)
        Assert.True(Program.RunUntil(() => health.GetCurrentHealth() >= 66, 30f, null));
        Frames(60);
        Assert.Equal(66, health.GetCurrentHealth());   // and no further
        health.SetInvincible(false);
        // 500 damage ends at 0, not below. The plane is dead and the enemy is recorded as the last
        // shooter.
        Hurt(health, 500, enemy.gameObject);
        Assert.Equal(0, health.GetCurrentHealth());
        Assert.False(health.IsAlive());
        Assert.Equal(enemy.gameObject, health.GetLatestShooter());

        // The player shoots an enemy down: its kill is his
        HealthController enemyHealth = FirstOf(ENEMY).GetComponent<HealthController>();
        // A kill with Player as the shooter reports true from WasLasestShooterPlayer.
        Hurt(enemyHealth, 1000, Player);
        Assert.False(enemyHealth.IsAlive());
        Assert.True(enemyHealth.WasLasestShooterPlayer());
    }

    [Fact]
    public void RammingAnEnemyDoesCrashDamage()
    {
        Play.Mission("B", 1);
        HealthController health = Health;
        AIPlaneEntity enemy = FirstOf(ENEMY);
        HealthController enemyHealth = enemy.GetComponent<HealthController>();
        int enemyHp = enemyHealth.GetCurrentHealth();
        // An enemy 2 units ahead on the same heading collides within two frames, and both planes
        // lose health.
        enemy.transform.position = Player.transform.position + Player.transform.forward * 2f;
        enemy.transform.rotation = Player.transform.rotation;
        Frames(2);
        Assert.True(health.GetCurrentHealth() < 100);
        Assert.True(enemyHealth.GetCurrentHealth() < enemyHp);
    }

    [Fact]
    public void OutsideThePlayAreaAWarningCountsDownToDeath()
    {
        Play.Mission("B", 1);
        PlayerOutOfBoundsController bounds = Player.GetComponent<PlayerOutOfBoundsController>();
        Vector3 centre = MissionManager.Instance.GetCenterOfPlayArea().position;
        // 720 units from the centre on z is outside the area. The warning shows, and after 62
        // frames its label reads "8".
        Player.transform.position = centre + new Vector3(0f, 0f, 720f);
        Frames(2);
        Assert.True(bounds.outOfBoundsDisplay.activeSelf);
        Frames(60);
        Assert.Equal("8", bounds.outOfBoundsTimeLabel.text);
        Player.transform.position = centre;   // back in: the warning stops
        Frames(2);
        Assert.False(bounds.outOfBoundsDisplay.activeSelf);
        // Out on x with movement disabled, the plane stays outside until the countdown kills it,
        // with no shooter recorded.
        Player.transform.position = centre + new Vector3(720f, 0f, 0f);
        Frames(2);
        Move.enabled = false;   // stays out
        HealthController health = Health;
        Assert.True(Program.RunUntil(() => !health.IsAlive(), 30f, null));
        Assert.Null(health.GetLatestShooter());
    }

    [Fact]
    public void InACloudTheEnemiesIgnoreThePlayer()
    {
        Play.Mission("B", 1);
        GameObject cloud = GameObject.Find("Cloud0");
        AISightController sight = FirstOf(ENEMY).GetComponent<AISightController>();
        // Movement is off so the plane stays inside the object named "Cloud0". There it is hidden
        // and enemy sight ignores it; 200 units above it is seen again.
        Move.enabled = false;
        Player.transform.position = cloud.transform.position;
        Frames(3);
        Assert.True(Player.GetComponent<PlaneHiddenController>().isHiddenFromView);
        Assert.True(sight.IsIgnoringThePlayer());
        Player.transform.position = cloud.transform.position + new Vector3(0f, 200f, 0f);
        Frames(3);
        Assert.False(Player.GetComponent<PlaneHiddenController>().isHiddenFromView);
        Assert.False(sight.IsIgnoringThePlayer());
    }

    [Fact]
    public void AnAllyAlongsideGroupsUpAndDisperses()
    {
        Play.Mission("B", 1);
        PlaneFormationController formation = Player.GetComponent<PlaneFormationController>();
        PlaneWingmanAreaController left = formation.wingmanControllers[0];
        AIPlaneEntity ally = FirstOf(ALLY);
        // An ally placed on the left wingman area turns on the group-up icon. Clicking adds it as
        // that area's wingman and shows the disperse icon.
        ally.transform.position = left.transform.position;
        Frames(2);
        Assert.True(left.targetButton.groupUpIcon.activeSelf);
        left.targetButton.button.Click();
        Frames(2);
        Assert.Equal(ally, left.GetWingman());
        Assert.Equal(1, formation.GetWingmanCount());
        Assert.True(left.targetButton.disperseIcon.activeSelf);
        UIThrottleController throttle = Impl<TouchInputImplementation>().uIThrottleController;
        // With one wingman, setting the throttle to 1 gives 0.75.
        throttle.SetThrottleValue(1f);
        Assert.Equal(0.75f, throttle.GetThrottleValue());   // one wingman: top speed capped
        // A second click disperses: the area has no wingman and the count is 0.
        left.targetButton.button.Click();
        Frames(2);
        Assert.Null(left.GetWingman());
        Assert.Equal(0, formation.GetWingmanCount());
    }

    [Fact]
    public void FullChargeShowsTheButtonAndBulletTimeRunsOut()
    {
        Play.Mission("B", 1);
        UIBulletTimeView view = Object.FindObjectOfType<UIBulletTimeView>();
        // With no charge, activating bullet time does nothing.
        view.ActivateBulletTime();   // not charged: nothing
        Assert.False(TimeManager.Instance.IsInBulletTime());
        // After adding 0.25 the charge is between 0.25 and 0.99. The label shows it rounded to a
        // whole percent, the fill matches it, and the button stays hidden.
        TimeManager.Instance.ModBulletTimeCharge(0.25f);
        Frames(2);
        float charge = TimeManager.Instance.GetBulletTimeChargePercent();
        Assert.InRange(charge, 0.25f, 0.99f);
        Assert.Equal(Mathf.RoundToInt(charge * 100f) + "%", view.percentLabel.text);
        Assert.Equal(charge, view.fillImage.fillAmount);
        Assert.False(view.button.activeSelf);
        // Adding 1 fills the charge and shows the button. Clicking it starts bullet time and hides
        // the button, and bullet time ends with the charge at 0.
        TimeManager.Instance.ModBulletTimeCharge(1f);
        Frames(2);
        Assert.True(view.button.activeSelf);
        view.button.GetComponent<Button>().Click();
        Assert.True(TimeManager.Instance.IsInBulletTime());
        Assert.False(view.button.activeSelf);
        Assert.True(Program.RunUntil(() => !TimeManager.Instance.IsInBulletTime(), 30f, null));
        Assert.Equal(0f, TimeManager.Instance.GetBulletTimeChargePercent());
    }
}
