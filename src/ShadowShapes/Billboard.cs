/*
 * Draws a flat textured quad in 3D that either turns toward the camera or faces along a fixed
 * normal. All instances share one quad model, which is loaded on the first construction. Draw
 * builds a world matrix from scale, a fixed correction rotation, a roll angle and XNA's billboard
 * matrix. It then configures the model's first effect so the texture is shown with emissive colour
 * only.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowShapes
{
    class Billboard : IBillboard
    {
        public Vector3 Normal;

        protected readonly Game Game;

        public Billboard(Game game) : this(game, null, 0f, 0f, Vector3.Zero, Vector3.Zero, 0f) { }
        public Billboard(Game game, String textureFile, float w, float h,
                                                 Vector3 location, Vector3 normal) :
            this(game, game.Content.Load<Texture2D>(textureFile), w, h,location,normal,0f){}
        
        /// <summary>
        /// Width is fixed at 1 and height follows the texture's aspect ratio, so a 256×128 texture
        /// gives a Scale of (1, 0.5).
        /// </summary>
        public Billboard(Game game, Texture2D texture, Vector3 location, Vector3 normal) :
            this(game, texture, 1, (float)texture.Height / texture.Width, location, normal, 0f) { }

        public Billboard(Game game, Texture2D texture, float w, float h,
                                                 Vector3 location, Vector3 normal, float angle)
        {
            Location = location;
            Normal = normal;
            Scale = new Vector2(w, h);
            Game = game;

            // Quad is static, so only the first Billboard loads the model, and that first
            // construction needs a working ContentManager.
            if (Quad == null)
            {
                Quad = Game.Content.Load<Model>("dbp-models/square1x1");
            }
            Texture = texture;
            Alpha = 1f;
            Color = Color.White;
        }

        public void Draw(ref Matrix view, ref Matrix proj)
        {
            // The camera position is the translation of the inverted view matrix. A fixed-normal
            // billboard instead aims at a point 10 units along Normal from Location.
            Vector3 faceThis = AlwaysFaceCamera ? Matrix.Invert(view).Translation : (Location + Normal * 10);
            // Scale.Y is applied to the model's Z axis, which the X rotation in Correction turns
            // into Y. The tiny Z component added to the up vector keeps it from lining up exactly
            // with the facing direction when that direction is straight up or down.
            Matrix drawMat = 
                Matrix.CreateScale(Scale.X, 1, Scale.Y)
                * Correction
                * Matrix.CreateRotationZ(Rotation)
                * Matrix.CreateBillboard(
                        Location, faceThis,
                        Vector3.UnitY +
                        Vector3.UnitZ * .0001f, null);

            // The effect belongs to the shared model, so every Draw must set all of these
            // properties again before drawing. The cast assumes the model uses a BasicEffect.
            BasicEffect be = Quad.Meshes[0].Effects[0] as BasicEffect;
            be.Texture = Texture;
            be.Alpha = Alpha;
            be.EmissiveColor = Color.ToVector3();
            // With diffuse set to zero, the quad's colour comes only from the texture tinted by
            // the emissive Color.
            be.DiffuseColor = Vector3.Zero;
            Quad.Draw(drawMat, view, proj);
        }

        public Texture2D Texture { get; set; }
        public Vector3 Location { get; set; }
        public Vector2 Scale { get; set; }
        public float Alpha { get; set; }
        public float Rotation { get; set; }
        /// <summary>
        /// The parameterless constructor passes a zero normal, so those billboards always face the
        /// camera.
        /// </summary>
        public bool AlwaysFaceCamera { get { return (Normal == Vector3.Zero); } }
        public Color Color { get; set; }

        internal static Model Quad = null;
        /// <summary>
        /// A fixed rotation combined into every billboard's world matrix: half a turn about Y
        /// followed by a quarter turn about X.
        /// </summary>
        private static readonly Matrix Correction = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(-MathHelper.PiOver2);
    }
}
