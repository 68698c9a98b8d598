/*
 * Makes a TextMeshPro text shake line by line. Ten times a second each visible character is scaled
 * by a random factor about its own quad center, then the whole line is turned by one small random
 * angle about the line's midpoint. Awake caches the text component, and OnEnable and OnDisable
 * hook the global text-changed event, whose handler flags the vertex buffers for resizing. Start
 * launches the endless coroutine. Each pass reads the vertices in textInfo, which this code never
 * writes, and writes into separate copies, so the jitter never builds up across passes.
 */
using System.Collections;
using UnityEngine;


namespace TMPro.Examples
{


    public class VertexShakeB : MonoBehaviour
    {

        private TMP_Text m_TextComponent;
        private bool hasTextChanged;

        public float AngleMultiplier = 1.0f;
        public float SpeedMultiplier = 1.0f;
        public float CurveScale = 1.0f;


        void Awake()
        {
            // Expects a TMP_Text on the same object; the coroutine dereferences it without a
            // check.
            m_TextComponent = gameObject.GetComponent<TMP_Text>();
        }


        void OnEnable()
        {
            // Subscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }


        void OnDisable()
        {
            // UnSubscribe to event fired when text object has been regenerated.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }


        void Start()
        {
            StartCoroutine(AnimateVertexColors());
        }


        void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            // The event fires for every TextMeshPro object, so only changes to this component mark
            // the buffers stale.
            if (obj == m_TextComponent)
                hasTextChanged = true;

        }


        IEnumerator AnimateVertexColors()
        {
            // Force an update of the renderer
            m_TextComponent.ForceMeshUpdate();

            // Read after the forced update so the line, character and mesh data exist before the
            // first pass.
            TMP_TextInfo textInfo = m_TextComponent.textInfo;

            // Allocate new vertices
            Vector3[][] copyOfVertices = new Vector3[0][];

            // Starts true so the first pass allocates the copy buffers.
            hasTextChanged = true;

            while (true)
            {
                if (hasTextChanged)
                {
                    // The outer array only grows; each inner array is still reallocated below to
                    // match its mesh's current vertex count.
                    if (copyOfVertices.Length < textInfo.meshInfo.Length)
                        copyOfVertices = new Vector3[textInfo.meshInfo.Length][];

                    for (int i = 0; i < textInfo.meshInfo.Length; i++)
                    {
                        int length = textInfo.meshInfo[i].vertices.Length;
                        copyOfVertices[i] = new Vector3[length];
                    }

                    hasTextChanged = false;
                }

                int characterCount = textInfo.characterCount;

                // If No Characters then just yield and wait for some text to be added
                if (characterCount == 0)
                {
                    // continue returns to the loop top, so a text change during the wait is picked
                    // up before drawing.
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }


                int lineCount = textInfo.lineCount;

                for (int i = 0; i < lineCount; i++)
                {
                    int first = textInfo.lineInfo[i].firstCharacterIndex;
                    int last = textInfo.lineInfo[i].lastCharacterIndex;

                    // Midpoint of the first character's bottom-left and the last character's
                    // top-right, roughly the center of the line's box; the line rotates around it.
                    Vector3 centerBottomLine = (textInfo.characterInfo[first].bottomLeft + textInfo.characterInfo[last].topRight) / 2;

                    // One angle per line, between -0.25 and 0.25 degrees, so every character on a
                    // line tilts together.
                    Quaternion rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-0.25f, 0.25f));

                    for (int j = first; j <= last; j++)
                    {

                        // Invisible characters such as spaces have no quad to move and are
                        // skipped.
                        if (!textInfo.characterInfo[j].isVisible)
                            continue;

                        int materialIndex = textInfo.characterInfo[j].materialReferenceIndex;
                        // Each character owns four consecutive vertices starting at vertexIndex in
                        // the mesh of its material.
                        int startIndex = textInfo.characterInfo[j].vertexIndex;

                        Vector3[] sourceVertices = textInfo.meshInfo[materialIndex].vertices;

                        // Midpoint of the quad's first and third vertices, which are opposite
                        // corners, so the scale pivots on the glyph's center: corners (0,0) and
                        // (10,20) give (5,10).
                        Vector3 charMidBasline = (sourceVertices[startIndex] + sourceVertices[startIndex + 2]) / 2;

                        copyOfVertices[materialIndex][startIndex + 0] = sourceVertices[startIndex + 0] - charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 1] = sourceVertices[startIndex + 1] - charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 2] = sourceVertices[startIndex + 2] - charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 3] = sourceVertices[startIndex + 3] - charMidBasline;

                        // Example: with factor 1.05 the corner (10,20) becomes (5,10) +
                        // (5,10)*1.05 = (10.25,20.5).
                        float zoomFactor = UnityEngine.Random.Range(0.95f, 1.05f);


                        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * zoomFactor);

                        copyOfVertices[materialIndex][startIndex + 0] =  matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 0]);
                        copyOfVertices[materialIndex][startIndex + 1] =  matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 1]);
                        copyOfVertices[materialIndex][startIndex + 2] =  matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 2]);
                        copyOfVertices[materialIndex][startIndex + 3] =  matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 3]);

                        copyOfVertices[materialIndex][startIndex + 0] += charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 1] += charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 2] += charMidBasline;
                        copyOfVertices[materialIndex][startIndex + 3] += charMidBasline;


                        // Shift into line space so the shared rotation pivots on the line's center
                        // rather than the origin.
                        copyOfVertices[materialIndex][startIndex + 0] -= centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 1] -= centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 2] -= centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 3] -= centerBottomLine;



                        matrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);

                        copyOfVertices[materialIndex][startIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 0]);
                        copyOfVertices[materialIndex][startIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 1]);
                        copyOfVertices[materialIndex][startIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 2]);
                        copyOfVertices[materialIndex][startIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][startIndex + 3]);

                        copyOfVertices[materialIndex][startIndex + 0] += centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 1] += centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 2] += centerBottomLine;
                        copyOfVertices[materialIndex][startIndex + 3] += centerBottomLine;
                    }
                }


                // Upload the mesh with the revised information
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // Every material's mesh is re-uploaded, since characters from any of them may
                    // have moved.
                    textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                // About ten updates per second, independent of frame rate.
                yield return new WaitForSeconds(0.1f);

            }
        }
    }
}
