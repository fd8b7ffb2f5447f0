// Stand-in for Vectrosity (line drawing): a line keeps its points, texture, width, colour, transform and end
// cap; the shared canvas is a plain Canvas object; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private static Canvas lineCanvas;
        private static readonly Dictionary<string, Texture2D[]> endCaps = new Dictionary<string, Texture2D[]>();
        private static readonly Dictionary<string, EndCap> endCapTypes = new Dictionary<string, EndCap>();

        public static Canvas canvas
        {
            get
            {
                if (lineCanvas == null)
                {
                    lineCanvas = new GameObject("VectorCanvas").AddComponent<Canvas>();
                }
                return lineCanvas;
            }
        }

        public static void SetEndCap(string name, EndCap capType, params Texture2D[] textures)
        {
            endCaps[name] = textures;
            endCapTypes[name] = capType;
        }

        /// <summary>
        /// Only nulls the caller's reference; Vectrosity's Destroy also destroys the line's
        /// GameObject.
        /// </summary>
        public static void Destroy(ref VectorLine line)
        {
            line = null;
        }

        private readonly string name;
        private readonly List<Vector2> points2;
        private readonly Texture texture;
        private readonly float lineWidth;
        private readonly LineType lineType;
        private readonly Joins joins;
        private int drawCount;

        public Color color { get; set; } = Color.white;
        public Transform drawTransform { get; set; }
        public string endCap { get; set; }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            points2 = points;
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
        }

        /// <summary>
        /// Only counts calls; Vectrosity's Draw renders the line.
        /// </summary>
        public void Draw()
        {
            drawCount++;
        }
    }
}
