/*
 * Image subclass that hands the material it renders with to MiniMap, so the minimap's shader
 * properties are set on that material.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapImage : Image
{
    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        Material materialCopy = base.GetModifiedMaterial(baseMaterial);

        MiniMap.Instance().RegisterMinimapMaterial(materialCopy);

        return materialCopy;
    }
}
