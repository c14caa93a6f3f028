// Stand-in for Unity's rendering pieces that the scripts set: cameras, line renderers, materials
// and shaders. Nothing is drawn; the values stay for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class LineRenderer : Behaviour
    {
        public Material material;
        public Color startColor, endColor;
        public float startWidth, endWidth;
        List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}
