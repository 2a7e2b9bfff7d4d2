/*
 * Declares a public enum for the states a display can be in, including a closed state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JalraBex {
    public enum DisplayState {
        Main,
        Detail,
        Screenshots,
        Closed
    };
}
