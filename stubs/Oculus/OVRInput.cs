// Stand-in for the headset SDK's controller input (OVRInput): only the members the game calls.
// There is no device here: the host (start, tests) gives button and touchpad state between frames
// with SetButton / SetAxis2D. A button's state is the same for every controller. Following the
// engine stand-in's input rule, GetDown/GetUp answer true only in the frame right after the change.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum Button { PrimaryIndexTrigger, PrimaryTouchpad, DpadLeft, DpadRight }

    public enum Axis2D { PrimaryTouchpad }

    public enum Controller { Active }

    struct ButtonState
    {
        public bool pressed;
        public int changeFrame;
    }

    static readonly Dictionary<Button, ButtonState> buttons = new Dictionary<Button, ButtonState>();
    static readonly Dictionary<Axis2D, Vector2> axes = new Dictionary<Axis2D, Vector2>();

    // Host API: press (true) or release (false) a button.
    public static void SetButton(Button button, bool pressed)
    {
        ButtonState state;
        buttons.TryGetValue(button, out state);
        if (state.pressed == pressed)
            return;
        state.pressed = pressed;
        state.changeFrame = Time.frameCount + 1;
        buttons[button] = state;
    }

    // Host API: the position of a 2D axis (touchpad: -1..1 on each axis).
    public static void SetAxis2D(Axis2D axis, Vector2 value)
    {
        axes[axis] = value;
    }

    // Host API: releases every button and centres every axis (between tests).
    public static void Reset()
    {
        buttons.Clear();
        axes.Clear();
    }

    public static Vector2 Get(Axis2D axis, Controller controllerMask = Controller.Active)
    {
        Vector2 value;
        return axes.TryGetValue(axis, out value) ? value : Vector2.zero;
    }

    public static bool GetDown(Button button, Controller controllerMask = Controller.Active)
    {
        ButtonState state;
        return buttons.TryGetValue(button, out state) && state.pressed && state.changeFrame == Time.frameCount;
    }

    public static bool GetUp(Button button, Controller controllerMask = Controller.Active)
    {
        ButtonState state;
        return buttons.TryGetValue(button, out state) && !state.pressed && state.changeFrame == Time.frameCount;
    }
}
