/*
 * Internal enum of three box fill modes: bounding box, minimum edge or maximum edge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ShadowShapes {
    internal enum StyledBoxFill { BoundingBox, MinimumEdge, MaximumEdge }
}
