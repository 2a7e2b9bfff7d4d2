/*
 * Builds one game item from the XML element the reader is positioned on. It takes the required
 * name and the optional asset, scale, dir, off and trial attributes, loads a model from "items/"
 * plus the asset name, and forces non-positive BasicEffect alpha to fully opaque. CreateWorld
 * turns the facing, offset and scale into a world matrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;

namespace ShadowShapes {
    class Item {
        public static readonly string XmlItemName = "i";

        public readonly string Name, AssetName;
        public readonly float Scale = 1.0f;
        public readonly Vector3 Facing = Vector3.Forward, Offset = Vector3.Zero;
        public readonly Model Model;
        public readonly bool InTrial;

        public Item(Game g, XmlReader xml) {
            if(xml == null) throw new ArgumentNullException("xml");
            if(g == null) throw new ArgumentNullException("game");
            if(xml.NodeType != XmlNodeType.Element)
                throw new ArgumentException("xml is not a node.");

            if(xml.Name != Item.XmlItemName) {
                throw new ArgumentException(String.Concat(
                    "xml is not an Item: ", xml.Name, ", ", xml));
            }

            if(xml["name"] == null)
                throw new FormatException("xml <i> node does not have required name attribute");

            Name = xml["name"];
            // When no asset attribute is given, the model asset shares the item's name.
            AssetName = xml["asset"] ?? Name;

            Model = g.Content.Load<Model>("items/" + AssetName);

            string attr;

            if((attr = xml["scale"]) != null)
                Scale = Utils.ParseFloat(attr);

            if((attr = xml["dir"]) != null) {
                Facing = Utils.ParseVector3(attr);
                // A zero direction is rejected because normalising it would divide by a zero
                // length.
                if(Facing == Vector3.Zero)
                    throw new InvalidOperationException("Bad dir in xml on item: " + Name);
            }

            if ((attr = xml["off"]) != null) {
                Offset = Utils.ParseVector3(attr);
            }

            if ((attr = xml["trial"]) != null) {
                // Only the exact lowercase string "true" enables trial; "True" or "1" leave it
                // false.
                InTrial = attr == "true";
            }

            // Readonly fields are writable inside the constructor, so this normalises the stored
            // Facing in place.
            Facing.Normalize();

            foreach(ModelMesh msh in Model.Meshes)
            foreach(Effect eff in msh.Effects) {
                var f = eff as BasicEffect;
                if(f != null)
                    f.Alpha = f.Alpha <= 0 ? 1 : f.Alpha;
            }
        }

        public Matrix CreateWorld() {
            // The scale is applied after the translation, so the offset is scaled too. With Offset
            // (0,1,0) and Scale 2, the model origin lands at (0,-2,0).
            var wrld = Matrix.CreateWorld(-Offset, Facing, Vector3.UnitY);

            return wrld * Matrix.CreateScale(Scale);
        }
    }
}
