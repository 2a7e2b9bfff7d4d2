/*
 * Defines a textured, tinted sprite with alpha and rotation, placed at a 3D location and drawn
 * with view and projection matrices passed by reference.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowShapes {
    interface IBillboard {
        Texture2D Texture { get; set; }
        Color Color { get; set; }
        Vector3 Location { get; set; }
        Vector2 Scale { get; set; }
        float Alpha { get; set; }
        float Rotation { get; set; }

        void Draw(ref Matrix view, ref Matrix proj);
    }
}
