/*
 * Spawns NumberOfNPC objects at the origin when it starts, each showing a yellow "@" at font size
 * 96. When SpawnType is 0 the objects use TextMeshPro components; any other value uses legacy
 * TextMesh with TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        {
        }

        void Start()
        {
            // Every object is placed at the same position, so all of them overlap at the origin.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMesh = go.AddComponent<TextMeshPro>();

                    textMesh.alignment = TextAlignmentOptions.Center;
                    textMesh.fontSize = 96;
                    textMesh.text = "@";
                    textMesh.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    // This branch reads both the material and the font from TheFont, so TheFont
                    // must be assigned. Every object spawned here shares that one material.
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;

                    textMesh.font = TheFont;

                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }
        }

       
    }
}
