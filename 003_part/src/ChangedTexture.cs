/*
 * At start, chooses what the attached renderer shows: a keyboard-only texture or material when a
 * keyboard is available, otherwise a localized texture, then a localized material, whose name ends
 * in an underscore and the current language string, matched case-insensitively.
 */
using UnityEngine;
using System;

[Serializable]
public class ChangedTexture : MonoBehaviour
{
  public Texture[] localizedTextures;
  public Material[] localizedMaterials;
  public Texture keyboardAvailableTexture;
  public Material keyboardAvailableMaterial;

  public void Start()
  {
    int i;
    int j;
    string s = null;
    var rend = GetComponent(typeof(Renderer)) as Renderer;
    // If both keyboard assets are set, only the texture is applied.
    if (keyboardAvailableTexture && Platform.keyboardAvailable) rend.material.mainTexture = keyboardAvailableTexture;
    else if (keyboardAvailableMaterial && Platform.keyboardAvailable) rend.material = keyboardAvailableMaterial;
    else {
      if (localizedTextures != null && localizedTextures.Length > 0) {
        for(i = 0; i < localizedTextures.Length; i++) {
          // For example, a texture named logo_EN matches language en; names without an underscore
          // are skipped.
          j = localizedTextures[i].name.LastIndexOf('_');
          if (j < 0) continue;
          s = localizedTextures[i].name.Substring(j + 1);
          if (string.Equals(s, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase)) {
            rend.material.mainTexture = localizedTextures[i];
            // Returning here skips the material search once a texture has matched.
            return;
          }
        }
      }

      if (localizedMaterials != null && localizedMaterials.Length > 0) {
        for(i = 0; i < localizedMaterials.Length; i++) {
          j = localizedMaterials[i].name.LastIndexOf('_');
          if (j < 0) continue;
          s = localizedMaterials[i].name.Substring(j + 1);
          if (string.Equals(s, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase)) {
            rend.material = localizedMaterials[i];
            break;
          }
        }
      }
    }
  }
}
