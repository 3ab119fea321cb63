using System;
using UnityEngine;

/// <summary>
/// A material's specular highlight: the shininess of the location light cubemap it gets.
/// </summary>
[Serializable]
public class SpecularSettings
{
    public float shininess = 20f;

    /// <summary>
    /// Binds the cubemap for this shininess. A material counts as one user of the cached cubemap it holds
    /// (MaterialSetuper releases it on destroy), so rebinding the same cubemap does not count again and
    /// replacing another cached one releases that.
    /// </summary>
    public void SetSpecularCubemap(Material material, int propertyId)
    {
        Cubemap bound = material.GetTexture(propertyId) as Cubemap;
        Cubemap wanted = SpecularCubemapGenerator.GetCubemap(shininess);
        if (bound == wanted)
        {
            SpecularCubemapGenerator.RemoveFromCache(wanted);
            return;
        }
        if (bound != null)
            SpecularCubemapGenerator.RemoveFromCache(bound);
        material.SetTexture(propertyId, wanted);
    }
}
