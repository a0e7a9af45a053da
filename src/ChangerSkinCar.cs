/*
 * Changes a car's skin by replacing the first shared material of each listed renderer with
 * skins[id].
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangerSkinCar : MonoBehaviour
{
    [SerializeField]
    private List<Material> skins;
    [SerializeField]
    private List<Renderer> whereChangeSkin;


    public void SetSkin(int id)
    {
        foreach (var g in whereChangeSkin)
        {
            // The array is copied and reassigned as a whole, because changing an element of the
            // array sharedMaterials returns does not update the renderer.
            Material[] m = new Material[g.sharedMaterials.Length];
            for (int i = 0; i < m.Length; i++)
            {
                m[i] = g.sharedMaterials[i];            
            }
            m[0] = skins[id];
            g.sharedMaterials = m;
        }
    }
}
