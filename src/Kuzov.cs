/*
 * On enable, caches the root's components and, outside the Garage scene, has the root CarUpgrade
 * apply its colour. SetChar puts mat_ into every meshRenderer slot whose material is named
 * "kuzov".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Kuzov : MonoBehaviour {

    public MeshRenderer meshRenderer;

    private Transform tr;
    private CarInnerCharacteristics carChar;
    private CarUpgrade carUpgrade;

    private void OnEnable()
    {
        if (!tr) tr = transform.root;
        // Each reference is fetched only while still null, so re-enabling does not repeat the
        // lookups.
        if (!carChar) carChar = transform.root.GetComponent<CarInnerCharacteristics>();
        if (!carUpgrade) carUpgrade = transform.root.GetComponent<CarUpgrade>();

        // Only carChar is checked, yet carUpgrade is dereferenced, so the root needs both
        // components.
        if(SceneManager.GetActiveScene().name != "Garage" && carChar)
        {
            carUpgrade.setColor();
        }
    }

    public void SetColor(Color32 color)
    {
        
    }

    public void SetChar(Material mat_,Color baseColor, float specInt, float cubemapInt, Texture sticker_1, Texture sticker_2, Texture sticker_3, Texture sticker_4)
    {
        if (meshRenderer)
        {
            // materials hands out a copy of the array, of instances named "kuzov (Instance)"; the
            // copy is assigned back.
            Material[] materials = meshRenderer.materials;
            for(int i = 0; i < materials.Length; i++)
            {
                // Stripping the suffix lets both an instance and the shared "kuzov" material
                // match.
                if(materials[i].name.Replace(" (Instance)", "") == "kuzov")
                {
                    materials[i] = mat_;
                }
            }
            meshRenderer.materials = materials;
        }
    }
}
