/*
 * Enumerates screen phases: two transition phases, an active phase and a hidden phase.
 */
namespace ScreenManagement {
    public enum ScreenState { TransitionOn, Active, TransitionOff, Hidden }
}
