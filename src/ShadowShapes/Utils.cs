/*
 * Static helpers for the game, grouped into areas. They read key/value attributes and
 * comma-separated vectors from XML, pick random items and directions, and turn D-pad or keyboard
 * state into direction vectors. They draw lines, fills and framed boxes with a shared white pixel,
 * blur textures, set lighting and textures on model effects, and format floats and vectors as
 * rounded strings. Pixel textures, texture centres and string measurements are cached in private
 * static dictionaries that nothing in this class empties, so entries last as long as the process.
 * The random helpers share one Random instance, and all rounding output depends on the mutable
 * RoundToPlaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Color = Microsoft.Xna.Framework.Color;
using System.IO.IsolatedStorage;
using System.IO;
using System.Globalization;


namespace ShadowShapes
{
    static class Utils
    {
        /// <summary>
        /// Compile-time constants, so any branch tested on them is decided when the code is built.
        /// </summary>
        public const bool IsRunningOnXbox = true;
        public const bool IsDebug = false;

        public static IsolatedStorageFile GetIso()
        {
            // Asks for the user-scoped isolated store for this application anew on every call.
            return IsolatedStorageFile.GetUserStoreForApplication();
        }

        #region XMLStuff

        public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr)
        {
            // No element-name filter, so every element that has the default key attribute
            // contributes a pair.
            return Utils.ReadKeyValuePairs(xmlr, null);
        }

        public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr, string nodeName)
        {
            // Uses the attribute names key and value, so an element such as <item key="a"
            // value="1"/> yields the pair a -> 1.
            return Utils.ReadKeyValuePairs(xmlr, nodeName, "key", "value");
        }

        public static Dictionary<string, string> ReadKeyValuePairs(XmlReader xmlr, string nodeName, string keyAttr, string valueAttr)
        {
            // Reads the reader to its end, checking each element (or only those named nodeName)
            // for keyAttr. Elements without that attribute are skipped, and a missing valueAttr
            // stores null as the value. Afterwards the reader sits at its end.
            if (keyAttr == null || valueAttr == null) throw new ArgumentNullException("Key and Value attributes must be non-null.");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            while (xmlr.Read())
            {
                if (xmlr.NodeType == XmlNodeType.Element && (nodeName == null || xmlr.Name == nodeName))
                {
                    string attr;
                    if ((attr = xmlr[keyAttr]) != null)
                    {
                        // A repeated key throws instead of overwriting the earlier value, and the
                        // pairs gathered so far are not returned.
                        if (dict.ContainsKey(attr)) throw new ArgumentException("XmlReader invalid: duplicate keys found for " + attr);
                        dict.Add(attr, xmlr[valueAttr]);
                    }
                }
            }

            return dict;
        }

        public static T RandomSelection<T>(IEnumerable<T> itemList)
        {
            // Arrays and IList<T> report their count directly. Any other sequence is enumerated
            // once to count and again to pick, so it must yield the same items on both passes.
            int count = 0;
            T result = default(T);
            if (itemList is T[]) count = (itemList as T[]).Length;
            else if (itemList is IList<T>) count = (itemList as IList<T>).Count;
            else foreach (T item in itemList) count++;
            if (count <= 0) throw new ArgumentException("must have an item to select (itemList is empty)!");

            // count is reused as the chosen index in [0, count). The loop decrements it once per
            // item and takes the item where it drops below zero, so index 2 takes the third item.
            count = Utils.Random.Next(count);
            foreach (T item in itemList)
              if (--count < 0)
              {
                  result = item;
                  break;
              }
            return result;
        }

        public static float RandomFloat()
        {
            return (float)Random.NextDouble();
        }

        public static Vector2 RandomVector2()
        {
            // Both components start in [-0.5, 0.5) and are then normalized, so the result has unit
            // length.
            return Vector2.Normalize(new Vector2(RandomFloat() - 0.5f, RandomFloat() - 0.5f));
        }

        public static Vector3 RandomVector3()
        {
            return Vector3.Normalize(new Vector3(RandomFloat() - 0.5f, RandomFloat() - 0.5f, RandomFloat() - 0.5f));
        }

        public static float ParseFloat(string s)
        {
            // Invariant culture makes the period the decimal separator whatever the machine's
            // locale is.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public static Vector2 ParseVector2(string s)
        {
            // Takes exactly two comma-separated numbers, so "1.5,-2" gives (1.5, -2). Any other
            // count throws. Spaces around each number are accepted by float.Parse.
            string[] vals = s.Split(',');
            if (vals.Length != 2) throw new ArgumentException("Could not parse as Vector2, not enough values: " + vals.Length);
            return new Vector2(ParseFloat(vals[0]), ParseFloat(vals[1]));
        }

        public static Vector3 ParseVector3(string s)
        {
            // Same scheme as ParseVector2, with exactly three values.
            string[] vals = s.Split(',');
            if (vals.Length != 3) throw new ArgumentException("Could not parse as Vector3, not enough values: " + vals.Length);
            return new Vector3(ParseFloat(vals[0]), ParseFloat(vals[1]), ParseFloat(vals[2]));
        }

        public static Vector4 ParseVector4(string s)
        {
            // Same scheme as ParseVector2, with exactly four values.
            string[] vals = s.Split(',');
            if (vals.Length != 4) throw new ArgumentException("Could not parse as Vector4, not enough values: " + vals.Length);
            return new Vector4(ParseFloat(vals[0]), ParseFloat(vals[1]), ParseFloat(vals[2]), ParseFloat(vals[3]));
        }

        #endregion  

        #region Rectangle Stuff

        /// <summary>
        /// Shared scratch array that callers can pass to GetRectangleBorders to avoid an
        /// allocation; every such call overwrites its contents.
        /// </summary>
        public static readonly Rectangle[] RectangleBorderTmp = new Rectangle[4];
        /// <summary>
        /// Splits a border of thickness borderSize into four non-overlapping strips: full-width top
        /// and bottom, plus left and right strips that fit between them. For example, (0,0,100,50)
        /// with border 5 gives top (0,0,100,5), left (0,5,5,40), bottom (0,45,100,5) and right
        /// (95,5,5,40). A passed buffer must hold at least four entries.
        /// </summary>
        public static Rectangle[] GetRectangleBorders(Rectangle boundingRect, int borderSize, Rectangle[] rectBuffer)
        {
            if (rectBuffer == null) rectBuffer = new Rectangle[4];
            rectBuffer[0] = new Rectangle(boundingRect.X, boundingRect.Y, boundingRect.Width, borderSize);
            rectBuffer[1] = new Rectangle(boundingRect.X, boundingRect.Y + borderSize, borderSize, boundingRect.Height - 2 * borderSize);
            rectBuffer[2] = new Rectangle(boundingRect.X, boundingRect.Bottom - borderSize, boundingRect.Width, borderSize);
            rectBuffer[3] = new Rectangle(boundingRect.Right - borderSize, boundingRect.Y + borderSize, borderSize, boundingRect.Height - 2 * borderSize);
            return rectBuffer;
        }

        #endregion

        #region SPRITEBATCH MOTHA TRUCKER

        /// <summary>
        /// One white 1x1 texture per graphics device. Textures belong to the device that made them,
        /// so each device gets its own, created on first request. Tinting and scaling it draws
        /// solid fills and lines.
        /// </summary>
        private static readonly Dictionary<GraphicsDevice, Texture2D> DevicePixels = new Dictionary<GraphicsDevice, Texture2D>();
        public static Texture2D Pixel(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null) throw new ArgumentNullException("graphicsDevice");
            if (!DevicePixels.ContainsKey(graphicsDevice))
            {
                Texture2D pix = new Texture2D(graphicsDevice, 1, 1);
                pix.SetData(new Color[] { Color.White });
                DevicePixels[graphicsDevice] = pix;
            }
            return DevicePixels[graphicsDevice];
        }

        /// <summary>
        /// Half-size cache keyed by texture object. The value is computed at the first lookup and
        /// then reused.
        /// </summary>
        private static readonly Dictionary<Texture2D, Vector2> CachedCenters = new Dictionary<Texture2D, Vector2>();
        public static Vector2 GetCenter(this Texture2D t2d)
        {
            if (t2d == null) throw new ArgumentNullException("t2d is null");
            Vector2 center;
            if (CachedCenters.TryGetValue(t2d, out center)) return center;
            center = new Vector2(t2d.Width, t2d.Height) * .5f;
            CachedCenters.Add(t2d, center);
            return center;
        }

        private static readonly Dictionary<SpriteFont, Dictionary<Vector2, Dictionary<string, Vector2>>> CachedMeasurements = new Dictionary<SpriteFont, Dictionary<Vector2, Dictionary<string, Vector2>>>();
        /// <summary>
        /// Caches MeasureString results by font, then by its Spacing/LineSpacing pair, then by
        /// text, so changing either spacing measures the text again. Returns half the measured
        /// size: text measuring (120, 30) gives (60, 15), which can serve as a draw origin.
        /// </summary>
        public static Vector2 GetCenter(this SpriteFont f, string text)
        {
            Vector2 spacings = new Vector2(f.Spacing, f.LineSpacing);
            if (!CachedMeasurements.ContainsKey(f)) CachedMeasurements.Add(f, new Dictionary<Vector2, Dictionary<string, Vector2>>());
            if (!CachedMeasurements[f].ContainsKey(spacings)) CachedMeasurements[f].Add(spacings, new Dictionary<string, Vector2>());
            if (!CachedMeasurements[f][spacings].ContainsKey(text)) CachedMeasurements[f][spacings].Add(text, f.MeasureString(text));
            return (0.5f * CachedMeasurements[f][spacings][text]);
        }

        public static Vector2 GetCenter(this Viewport v)
        {
            // Integer division truncates, so a viewport at (0,0) sized 1281x721 gives (640, 360).
            return new Vector2(v.X + v.Width / 2, v.Y + v.Height / 2);
        }

        public static void FillViewport(this SpriteBatch sb, Color c)
        {
            // Stretches the shared pixel over the current viewport bounds and tints it with c.
            sb.Draw(Utils.Pixel(sb.GraphicsDevice), sb.GraphicsDevice.Viewport.Bounds, c);
        }

        /// <summary>
        /// Draws the 1x1 pixel scaled to length by width and rotated by the angle from p1 to p2. It
        /// is placed on the segment's midpoint with its centre as origin, so the line is centred
        /// along its length and across its thickness.
        /// </summary>
        public static void DrawLine(this SpriteBatch spb, Vector2 p1, Vector2 p2, float width, Color color)
        {
            float dy = p2.Y - p1.Y;
            float dx = p2.X - p1.X;
            float angle = (float)Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);

            // Axis-aligned segments skip the square root. For p1 (0,0) and p2 (3,4) the length is
            // 5 and the angle is atan2(4, 3).
            float length = dx == 0 ? Math.Abs(dy) : dy == 0 ? Math.Abs(dx) : (float)Math.Sqrt(dx * dx + dy * dy);

            Vector2 size = new Vector2(length, width);
            Vector2 position = p1 + .5f * new Vector2(dx, dy);
            // An origin of (0.5, 0.5) is the centre of the single source pixel, so scaling and
            // rotation happen around the midpoint.
            spb.Draw(Utils.Pixel(spb.GraphicsDevice), position, null, color, angle, Vector2.One * .5f, size, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Size is a REQUEST. Spritebatch will roundup up to fit corners/edges.
        /// </summary>
        public static void DrawStyledBox(this SpriteBatch sb, ref Vector2 size, Vector2 centerLocation,
            Texture2D corners, Texture2D edgesTopBot, Texture2D edgesLeftRight,
            Color textureColor, Color fill, StyledBoxFill fillOption, bool tiledEdges)
        {
            // The requested size is rounded to whole pixels and odd lengths are bumped to even
            // below (101 becomes 102), so halving around the centre lands on whole pixels.
            Point reqSize = new Point((int)Math.Round(size.X), (int)Math.Round(size.Y));
            Point center = new Point((int)centerLocation.X, (int)centerLocation.Y);
            Color edgeColor = textureColor;

            if (reqSize.X % 2 == 1) reqSize.X++;
            if (reqSize.Y % 2 == 1) reqSize.Y++; //just forecully enforce even lengths

            // determine real dimensions
            int cornerWidth = corners.Width * 2; // width of all the corners (2 x width)
            int cornerHeight = corners.Height * 2; // height of all the corners (2 x height)
            int edgeTopBotWidth = edgesTopBot.Width;
            int edgeLeftRightHeight = edgesLeftRight.Height;

            // The box is never smaller than two corners side by side, or two stacked.
            reqSize.X = Math.Max(reqSize.X, cornerWidth);
            reqSize.Y = Math.Max(reqSize.Y, cornerHeight);

            // find out how many edge tiles we need to represent this size
            // remove corners from this calculation, we'll stretch them over the rest of the space for now
            float horizontalWidthReq = reqSize.X - cornerWidth; // minus corner size
            float verticalWidthReq = reqSize.Y - cornerHeight; // minus corner size

            // Counts the edge tiles needed to cover the span between corners, rounding up. With
            // width 100, a 16-wide corner texture (cornerWidth 32) and a 10-wide edge tile, 68 /
            // 10 gives 6 whole tiles; the remainder 8 adds one more, so 7.
            int horizontalEdges = (int)(horizontalWidthReq / edgeTopBotWidth);
            int horizontalEdgeReq =
                (int)(horizontalWidthReq % edgeTopBotWidth) == 0 ? 0 : 1;
            int horizontalEdgeCount = horizontalEdges + horizontalEdgeReq;
            int verticalEdges = (int)(verticalWidthReq / edgeLeftRightHeight);
            int verticalEdgeReq =
                (int)(verticalWidthReq % edgeLeftRightHeight) == 0 ? 0 : 1;
            int verticalEdgeCount = verticalEdges + verticalEdgeReq;

            // Snaps the size up to the corners plus whole edge tiles; the example becomes 32 + 7 *
            // 10 = 102.
            reqSize.X = cornerWidth + horizontalEdgeCount * edgeTopBotWidth;
            reqSize.Y = cornerHeight + verticalEdgeCount * edgeLeftRightHeight;

            // Written back through the ref parameter so the caller learns the size actually drawn.
            size = new Vector2(reqSize.X, reqSize.Y);
            Vector2 upperLeft = new Vector2(center.X - size.X / 2, center.Y - size.Y / 2);

            // Inset for the fill rectangle. MinimumEdge takes the thinner of corner and side edge
            // on each axis, MaximumEdge the thicker, and any other option leaves it zero so the
            // fill covers the whole box.
            Vector2 fillCut = Vector2.Zero;
            if (fillOption == StyledBoxFill.MinimumEdge)
                fillCut = new Vector2(Math.Min(cornerWidth / 2, edgesLeftRight.Width), Math.Min(cornerHeight / 2, edgesTopBot.Height));
            else if (fillOption == StyledBoxFill.MaximumEdge)
                fillCut = new Vector2(Math.Max(cornerWidth / 2, edgesLeftRight.Width), Math.Max(cornerHeight / 2, edgesTopBot.Height));
            // The fill is submitted before the frame pieces so that, when sprites draw in
            // submission order, the corners and edges land on top of it.
            sb.Draw(Utils.Pixel(sb.GraphicsDevice), upperLeft + fillCut,
                null, fill, 0f, Vector2.Zero, size - 2 * fillCut, SpriteEffects.None, 0);

            //GFX steamlining: tex mirroring
            for (int i = 0; i < 2; i++)
            {
                // Pass 0 draws the left corners, the left edge and the top edge. Pass 1 draws
                // mirrored copies on the right and along the bottom, so one corner texture and one
                // edge texture per direction serve all four sides.
                SpriteEffects horMirror = i == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
                Vector2 pos = new Vector2(center.X, center.Y) - size / 2;

                // On the right pass the corner is shifted so its right side meets the box's right
                // side.
                if (i == 1) pos.X = center.X + size.X / 2 - corners.Width;
                sb.Draw(corners, pos, null, edgeColor, 0, Vector2.Zero, 1, horMirror, 0);

                if (i == 1) pos.X = center.X + (size.X) / 2 - edgesLeftRight.Width;
                if (tiledEdges)
                {
                    // Because the size was snapped to whole tiles, starting under the top corner
                    // and stopping at the bottom corner's top lays exactly verticalEdgeCount
                    // tiles.
                    pos.Y += corners.Height;
                    while (pos.Y < center.Y + size.Y / 2 - corners.Height)
                    {
                        sb.Draw(edgesLeftRight, pos, null, edgeColor, 0, Vector2.Zero, 1, horMirror, 0f);
                        pos.Y += edgeLeftRightHeight;
                    }
                }
                else
                {
                    pos.Y += corners.Height;
                    // A single side edge is stretched vertically over the whole gap between the
                    // corners; the height is clamped at zero when the corners meet.
                    float height = Math.Max(0.0f, center.Y + size.Y / 2 - pos.Y - corners.Height);
                    sb.Draw(edgesLeftRight, pos, null, edgeColor, 0, Vector2.Zero,
                        new Vector2(1.0f, height / edgesLeftRight.Height), horMirror, 0);
                    // In both branches pos ends at the top of the bottom corner, which the corner
                    // draw below depends on.
                    pos.Y += height;
                }


                if (i == 1) pos.X = center.X + (size.X) / 2 - corners.Width;
                // The bottom corner is the same texture flipped vertically, and also horizontally
                // on the right pass.
                sb.Draw(corners, pos, null, edgeColor, 0, Vector2.Zero, 1, horMirror | SpriteEffects.FlipVertically, 0);

                SpriteEffects verMirror = i == 0 ? SpriteEffects.None : SpriteEffects.FlipVertically;
                pos = new Vector2(center.X, center.Y) - size / 2;
                // Pass 1 moves this run to the bottom row, flipped vertically.
                if (i == 1) pos.Y = center.Y + size.Y / 2 - edgesTopBot.Height;
                if (tiledEdges)
                {
                    // pos.X trails the drawn tile by one corner width, so comparing it against the
                    // right end minus both corner widths lays exactly horizontalEdgeCount tiles.
                    while (pos.X < center.X + size.X / 2 - cornerWidth)
                    {
                        sb.Draw(edgesTopBot, pos + Vector2.UnitX * corners.Width, null, edgeColor, 0, Vector2.Zero, 1, verMirror, 0);
                        pos.X += edgeTopBotWidth;
                    }
                }
                else
                {
                    // Stretched top or bottom edge spans the full width between the two corners,
                    // clamped at zero.
                    float width = Math.Max(0.0f, center.X + size.X / 2 - cornerWidth - pos.X);
                    pos.X += corners.Width;
                    sb.Draw(edgesTopBot, pos, null, edgeColor, 0, Vector2.Zero,
                        new Vector2(width / edgesTopBot.Width, 1.0f), verMirror, 0);
                    pos.X += width;
                }
            }
        }

        /// <summary>
        /// Returns a new, larger, blurred copy of a single-level Color texture and leaves the
        /// source as it is. Any other format, or a texture with mipmaps, throws
        /// NotImplementedException. The image is centred inside a border of default (fully
        /// transparent) pixels so the blur can spread past its old edges.
        /// </summary>
        public static Texture2D RemakeBlurry(this Texture2D tex, int passes)
        {
            if (tex.LevelCount > 1) throw new NotImplementedException();
            if (tex.Format != SurfaceFormat.Color) throw new NotImplementedException();
            int width = tex.Width, height = tex.Height;
            // Pads each axis to an even size plus two pixels per extra pass. Width 31 with 3
            // passes becomes 31 + 1 + 4 = 36 with offset 2; width 32 becomes 32 + 2 + 4 = 38 with
            // offset 3.
            width += 2 - width % 2 + 2 * (passes - 1);
            height += 2 - height % 2 + 2 * (passes - 1);
            int offsX = (width - tex.Width) / 2, offsY = (height - tex.Height) / 2;
            Color[] padded = new Color[width * height];
            Color[] source = new Color[tex.Width * tex.Height];
            tex.GetData(source);
            // Copies the source row by row into the padded buffer at the centring offset.
            for (int y = 0; y < tex.Height; y++) for (int x = 0; x < tex.Width; x++) padded[(y + offsY) * width + offsX + x] = source[x + y * tex.Width];
            Blur(padded, width, passes);
            // The mipmap argument is false here because the check above rejects textures with more
            // than one level.
            Texture2D result = new Texture2D(tex.GraphicsDevice, width, height, tex.LevelCount > 1, tex.Format);
            result.SetData(padded);
            return result;
        }

        /// <summary>
        /// Blurs in place by averaging 2x2 blocks: each block's four pixels become the mean of its
        /// two diagonal averages. Even passes start blocks at row 0, column 1 and odd passes at row
        /// 1, column 0, so each pass's blocks straddle the previous pass's seams. Blocks that would
        /// run past the last row or column are skipped.
        /// </summary>
        public static void Blur(Color[] c, int rowWidth, int passes)
        {
            int numC = rowWidth;
            // Row count comes from integer division, so a trailing partial row is never touched.
            int numR = c.Length / rowWidth;
            for (int p = 0; p < passes; p++)
                for (int r = p % 2; r < numR - 1; r += 2)
                    for (int col = 1 - p % 2; col < numC - 1; col += 2)
                    {
                        Color diagonal = Color.Lerp(c[r * numC + col], c[(r + 1) * numC + col + 1], 0.5f);
                        Color antiDiagonal = Color.Lerp(c[r * numC + col + 1], c[(r + 1) * numC + col], 0.5f);
                        Color cross = Color.Lerp(diagonal, antiDiagonal, 0.5f);
                        c[r * numC + col] = c[r * numC + col + 1] = c[(r + 1) * numC + col] = c[(r + 1) * numC + col + 1] = cross;
                    }
        }

        #endregion

        #region 3D Stuff

        public static void EnableAlpha(this Model m, float alpha)
        {
            // Sets Alpha on each BasicEffect of the model and skips other effect types. The
            // effects stay changed for every later draw of the model.
            foreach (ModelMesh mm in m.Meshes)
                foreach (Effect eff in mm.Effects)
                    if (eff is BasicEffect)
                        ((BasicEffect)eff).Alpha = alpha;
        }

        public static void EnableLighting(this Model m)
        {
            // A multiplier of 1 keeps EnableBetterLighting's base colours as they are.
            EnableLighting(m, 1f);
        }

        public static void EnableLighting(this Model m, float colorMult)
        {
            // Applies EnableBetterLighting to each BasicEffect in each mesh and skips other effect
            // types.
            int meshCount = m.Meshes.Count;
            for (int i=0; i<meshCount; i++)
            foreach (Effect eff in m.Meshes[i].Effects)
            {
                BasicEffect be = eff as BasicEffect;
                if (be != null) EnableBetterLighting(be, colorMult);
            }
        }

        public static void EnableAmbience(this Model m, Color ambientColor)
        {
            EnableAmbience(m, ambientColor.ToVector3());
        }

        public static void EnableAmbience(this Model m, Vector3 ambientColor)
        {
            // Changes only the ambient colour. It shows only when lighting is enabled on the
            // effect, for example by EnableLighting.
            int meshCount = m.Meshes.Count;
            for (int i = 0; i < meshCount; i++)
                foreach (Effect eff in m.Meshes[i].Effects)
                {
                    BasicEffect be = eff as BasicEffect;
                    if (be != null) be.AmbientLightColor = ambientColor;
                }
        }

        public static void EnableXNALighting(this BasicEffect basicEffect)
        {
            // Overwrites all three directional lights and the ambient colour with fixed values and
            // enables each light.
            basicEffect.LightingEnabled = true; // turn on the lighting subsystem.

            basicEffect.DirectionalLight0.Direction = new Vector3(-0.5265408F, -0.5735765F, -0.6275069F);
            basicEffect.DirectionalLight0.DiffuseColor = new Vector3(1, 0.9607844F, 0.8078432F);
            basicEffect.DirectionalLight0.SpecularColor = new Vector3(1, 0.9607844F, 0.8078432F);
            basicEffect.DirectionalLight0.Enabled = true;

            // Set lights using terms similar to XNA's built in BasicEffect.EnableDefaultLighting():
            basicEffect.DirectionalLight1.Direction = new Vector3(0.7198464F, 0.3420201F, 0.6040227F);
            basicEffect.DirectionalLight1.DiffuseColor = new Vector3(0.9647059F, 0.7607844F, 0.4078432F);
            basicEffect.DirectionalLight1.SpecularColor = Vector3.Zero;
            basicEffect.DirectionalLight1.Enabled = true;
            basicEffect.DirectionalLight2.Direction = new Vector3(0.4545195F, -0.7660444F, 0.4545195F);
            basicEffect.DirectionalLight2.DiffuseColor = new Vector3(0.3231373F, 0.3607844F, 0.3937255F);
            basicEffect.DirectionalLight2.SpecularColor = new Vector3(0.3231373F, 0.3607844F, 0.3937255F);
            basicEffect.DirectionalLight2.Enabled = true;
            basicEffect.AmbientLightColor = new Vector3(0.05333332F, 0.09882354F, 0.1819608F);
        }

        public static void EnableBetterLighting(this BasicEffect basicEffect, float colorMult)
        {
            // Uses the same three light directions as EnableXNALighting. Its colours are 0-255
            // triples scaled to 0-1 and then multiplied by colorMult, so 0.5 turns
            // (255,240,178)/255 into about (0.5, 0.47, 0.35). Per-pixel lighting is requested as
            // well.
            basicEffect.LightingEnabled = true;
            basicEffect.PreferPerPixelLighting = true;

            basicEffect.DirectionalLight0.Direction = new Vector3(-0.5265408F, -0.5735765F, -0.6275069F);
            basicEffect.DirectionalLight0.DiffuseColor = basicEffect.DirectionalLight0.SpecularColor = colorMult * (new Vector3(255, 240, 178) / 255f);
            basicEffect.DirectionalLight0.Enabled = true;

            // Set lights using terms similar to XNA's built in BasicEffect.EnableDefaultLighting():
            basicEffect.DirectionalLight1.Direction = new Vector3(0.7198464F, 0.3420201F, 0.6040227F);
            basicEffect.DirectionalLight1.DiffuseColor = colorMult * (new Vector3(246, 194, 104) / 255f);
            // This light adds diffuse only. Lights 0 and 2 reuse their diffuse colour as specular.
            basicEffect.DirectionalLight1.SpecularColor = Vector3.Zero;
            basicEffect.DirectionalLight1.Enabled = true;

            basicEffect.DirectionalLight2.Direction = new Vector3(0.4545195F, -0.7660444F, 0.4545195F);
            basicEffect.DirectionalLight2.DiffuseColor = basicEffect.DirectionalLight2.SpecularColor = colorMult * (new Vector3(164, 134, 179) / 255f);
            basicEffect.DirectionalLight2.Enabled = true;
            basicEffect.AmbientLightColor = colorMult * (new Vector3(43, 49, 61) / 255f);
        }

        public static void ApplyTexture(this Model m, Texture2D tex)
        {
            // Assigns the texture and turns texturing on for each BasicEffect; other effect types
            // are skipped.
            int meshCount = m.Meshes.Count;
            for (int i = 0; i < meshCount; i++)
                foreach (Effect eff in m.Meshes[i].Effects)
                {
                    BasicEffect be = eff as BasicEffect;
                    if (be != null)
                    {
                        be.Texture = tex;
                        be.TextureEnabled = true;
                    }
                }
        }

        #endregion

        #region Input

        public static Vector2 ToVector2(this GamePadDPad dpad)
        {
            // Same mapping as the keyboard helpers below, so pressing up gives +Y.
            return getDirectional(dpad.Up == ButtonState.Pressed, dpad.Down == ButtonState.Pressed, dpad.Left == ButtonState.Pressed, dpad.Right == ButtonState.Pressed);
        }

        public static Vector2 GetWSAD(this KeyboardState kb)
        {
            return getDirectional(kb.IsKeyDown(Keys.W), kb.IsKeyDown(Keys.S), kb.IsKeyDown(Keys.A), kb.IsKeyDown(Keys.D));
        }

        public static Vector2 GetUDLR(this KeyboardState kb)
        {
            return getDirectional(kb.IsKeyDown(Keys.Up), kb.IsKeyDown(Keys.Down), kb.IsKeyDown(Keys.Left), kb.IsKeyDown(Keys.Right));
        }

        private static Vector2 getDirectional(bool up, bool down, bool left, bool right)
        {
            // Opposite inputs cancel: left and right both held, or neither, give X 0; otherwise
            // left gives -1 and right +1. Up gives Y +1 and down -1. Diagonals are not normalized,
            // so up plus right gives (1, 1), of length about 1.41.
            return new Vector2(left == right ? 0 :
                                left ? -1 : 1,
                                   up == down ? 0 :
                                up ? 1 : -1);
        }
        #endregion

        #region Other Stuff

        /// <summary>
        /// Writes the first digits words of x into block as big-endian bytes, most significant
        /// first, so 0x01020304 becomes 01 02 03 04. block must hold at least 4 * digits bytes, and
        /// x at least digits words.
        /// </summary>
        internal static void DWORDToBigEndian(byte[] block, uint[] x, int digits)
        {
            int i = 0;
            int j = 0;
            while (i < digits)
            {
                block[j] = (byte)((x[i] >> 24) & 0xff);
                block[j + 1] = (byte)((x[i] >> 16) & 0xff);
                block[j + 2] = (byte)((x[i] >> 8) & 0xff);
                block[j + 3] = (byte)(x[i] & 0xff);
                i++;
                j += 4;
            }
        }

        /// <summary>
        /// Single shared instances, so every caller writes into and reads from the same writer and
        /// reader objects.
        /// </summary>
        public static readonly PacketWriter PWrite = new PacketWriter();
        public static readonly PacketReader PRead = new PacketReader();
        /// <summary>
        /// Random feeds RandomSelection and the random vector helpers. NonRandom has a fixed seed,
        /// so it yields the same sequence on every run.
        /// </summary>
        public static readonly Random Random = new Random();
        public static readonly Random NonRandom = new Random(123);

        public static readonly Color SoloCupBlue = new Color(60, 60, 229);
        public static readonly Color SoloCupRed = new Color(230, 46, 46);
        /// <summary>
        /// Each fade is its colour blended 75% of the way toward white.
        /// </summary>
        public static readonly Color SoloBlueFade = Color.Lerp(SoloCupBlue, Color.White, .75f);
        public static readonly Color SoloRedFade = Color.Lerp(SoloCupRed, Color.White, .75f);

        public static KeyboardState KeyboardDefaults = new KeyboardState();
        public static GamePadState GamePadDefaults = new GamePadState();
        /// <summary>
        /// GameTime with zero total and zero elapsed time.
        /// </summary>
        public static readonly GameTime GTZero = new GameTime(TimeSpan.Zero, TimeSpan.Zero);

        /// <summary>
        /// Component-wise multipliers that zero one axis; (3, 4, 5) * ZeroY gives (3, 0, 5).
        /// </summary>
        public static readonly Vector3 ZeroX = new Vector3(0, 1, 1);
        public static readonly Vector3 ZeroY = new Vector3(1, 0, 1);
        public static readonly Vector3 ZeroZ = new Vector3(1, 1, 0);

        /// <summary>
        /// Component-wise multiplying by these negates Y and keeps the other components.
        /// </summary>
        public static readonly Vector2 InvertY2 = new Vector2(1f, -1f);
        public static readonly Vector3 InvertY3 = new Vector3(1f, -1f, 1f);

        public static readonly TimeSpan TenSeconds = TimeSpan.FromSeconds(10f);
        public static readonly TimeSpan FiveSeconds = TimeSpan.FromSeconds(5f);
        public static readonly TimeSpan FourSeconds = TimeSpan.FromSeconds(4f);
        public static readonly TimeSpan ThreeSeconds = TimeSpan.FromSeconds(3f);
        public static readonly TimeSpan TwoSeconds = TimeSpan.FromSeconds(2f);
        public static readonly TimeSpan OneSecond = TimeSpan.FromSeconds(1f);
        public static readonly TimeSpan HalfSecond = TimeSpan.FromSeconds(0.5f);
        public static readonly TimeSpan ThirdSecond = TimeSpan.FromSeconds(1d / 3d);
        public static readonly TimeSpan QuarterSecond = TimeSpan.FromSeconds(0.25f);
        public static readonly TimeSpan FifthSecond = TimeSpan.FromSeconds(0.2);
        public static readonly TimeSpan TenthSecond = TimeSpan.FromSeconds(0.1);
        public static readonly TimeSpan SecondOver30 = TimeSpan.FromSeconds(1d / 30d);
        public static readonly TimeSpan SecondOver60 = TimeSpan.FromSeconds(1d / 60d);

        public static readonly string[] CpuNamesMale = new string[] { "Josh", "Toby", "Sam", "Charlie", "Frank", "Mark", "John", "Chip", "Buzz", "Leo", "Will" };
        public static readonly string[] CpuNamesFemale = new string[] { "Ann", "Jen", "June", "Lucy", "Tina", "Donna", "Jean", "Cynthia", "Abby", "Amy", "Mary" };
        /// <summary>
        /// Male list followed by female list, 22 entries in all.
        /// </summary>
        public static readonly string[] CpuNamesMixed = new List<string>(CpuNamesMale.Concat(CpuNamesFemale)).ToArray();
        /// <summary>
        /// Decimal places for RoundToString. It is read on every call, so changing it affects all
        /// later formatting.
        /// </summary>
        public static int RoundToPlaces = 3;
        private static readonly Dictionary<int, string> RoundToFormatStrings = new Dictionary<int, string>();
        /// <summary>
        /// Composite format for one vector component: {0} is the axis letter, {1} the rounded value
        /// and {2} the separator.
        /// </summary>
        public static string VectorItemFormat = "{0}:{1}{2}";

        public static string RoundToString(this float f)
        {
            // Builds and caches a custom format per place count, such as "0.000" for 3, under
            // which 2.5 prints as "2.500". The string is formatted with the current culture, so
            // its decimal separator follows the locale, unlike ParseFloat.
            if (!RoundToFormatStrings.ContainsKey(RoundToPlaces))
            {
                RoundToFormatStrings.Add(RoundToPlaces, "0.");
                for (int i = 0; i < RoundToPlaces; i++) RoundToFormatStrings[RoundToPlaces] += "0";
            } 
            return f.ToString(RoundToFormatStrings[RoundToPlaces]);
        }

        public static string RoundToString(this Vector2 v2)
        {
            // With default settings (1, 2.5) gives "{X:1.000 Y:2.500}"; only the last component
            // has no trailing space.
            return "{" + ToVectorFormat(v2.X, 'X', false) + ToVectorFormat(v2.Y, 'Y', true) + "}";
        }

        public static string RoundToString(this Vector3 v3)
        {
            return "{" + ToVectorFormat(v3.X, 'X', false) + ToVectorFormat(v3.Y, 'Y', false) + ToVectorFormat(v3.Z, 'Z', true) + "}";
        }

        private static string ToVectorFormat(float itemValue, char xyzw, bool isLast)
        {
            // The separator is a single space unless this is the last component.
            return string.Format(VectorItemFormat, xyzw, itemValue.RoundToString(), isLast ? "" : " ");
        }

        #endregion

        public static void CopyStream(Stream input, Stream output)
        {
            // Copies in 4096-byte chunks until Read returns 0, writing only the bytes read each
            // time. Neither stream is closed or rewound.
            byte[] buffer = new byte[4096];
            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, count);
        }
    }
}
