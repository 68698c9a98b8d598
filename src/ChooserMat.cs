/*
 * Builds one body material per car index and puts it on the car. setMaterial copies baseMat's
 * properties into matsCars[carNum_], then overrides the colour, two intensities and four sticker
 * textures. It then replaces every baseMat slot in the child renderers' shared materials with that
 * material. Objects given the same index share the same material, so they show the same result.
 */
using UnityEngine;

public class ChooserMat : MonoBehaviour {


    public Material baseMat;
    public Material[] matsCars;
    public CarUpgrade carUpgrade;
    public int numberCar = -1;


    public void setMaterial(int carNum_, Color baseColor, float specInt, float cubemapInt, Texture sticker_1, Texture sticker_2, Texture sticker_3, Texture sticker_4)
    {
        // -1 is numberCar's initial value and leaves all materials untouched; any other
        // out-of-range index throws.
        if (carNum_ == -1)
        {
            Debug.Log("setMaterial == -1");
            return;
        }
            
        numberCar = carNum_;
        SetPropertyMat(matsCars[numberCar], baseColor, specInt, cubemapInt, sticker_1, sticker_2, sticker_3, sticker_4);

        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            // sharedMaterials returns a copy of the array, so slot changes take effect only once
            // it is assigned back below.
            Material[] materials = renderer.sharedMaterials;

            for (int j = 0; j < materials.Length; j++)
            {
                if (materials[j] == baseMat)
                {
                    materials[j] = matsCars[numberCar];
                }
            }

            renderer.sharedMaterials = materials;
        }
    }

    private void SetPropertyMat(Material mat, Color baseColor, float specInt, float cubemapInt, Texture sticker_1, Texture sticker_2, Texture sticker_3, Texture sticker_4)
    {
        // Copying comes first so that the overrides below are not overwritten by baseMat's values.
        mat.CopyPropertiesFromMaterial(baseMat);
        mat.SetColor("_BaseColor", baseColor);
        mat.SetFloat("_SpecInt", specInt);
        mat.SetFloat("_CubemapInt", cubemapInt);
        mat.SetTexture("_sticker1", sticker_1);
        mat.SetTexture("_sticker2", sticker_2);
        mat.SetTexture("_sticker3", sticker_3);
        mat.SetTexture("_sticker4", sticker_4);
    }

}
