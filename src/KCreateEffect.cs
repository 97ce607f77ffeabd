/*
 * Editor context-menu tool that rebuilds this object's children from image files found under
 * Assets/Resources/EffectPath. For each containing folder it creates a group child named effect_
 * plus the folder name. Under that group it adds one child per file, carrying an Image or a
 * RawImage depending on effectType. The sprite or texture is loaded through Resources.Load and
 * sized to its native size.
 */
using UnityEngine;

namespace XXEngine
{
    public class KCreateEffect : MonoBehaviour
    {
        public string     EffectPath  = "effect/";
        public EffectType effectType;
        
        [ContextMenu("CreateEffect")]
        void CreateEffect()
        {
            // Children are removed from last to first so the indices still to visit do not shift.
            // DestroyImmediate removes them at once, so the rebuild starts from an empty
            // hierarchy.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
            
            // With the default "effect/", this scans Application.dataPath + "/Resources/effect/"
            // and all of its subfolders. The "*.*" pattern matches every file, so .meta files are
            // filtered out below.
            var resFiles = System.IO.Directory.GetFiles(Application.dataPath + "/Resources/" + EffectPath, "*.*", System.IO.SearchOption.AllDirectories);
            for (int i = 0; i < resFiles.Length; i++)
            {
                var filePath = resFiles[i];
                if (!filePath.EndsWith(".meta"))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                    if (fi.DirectoryName != null)
                    {
                        // Backslashes are normalised so the split works on Windows paths. For
                        // example, ".../Resources/effect/fire/a.png" gives the last segment "fire"
                        // and the group name "effect_fire".
                        var fileDirectoryName = fi.DirectoryName.Replace('\\', '/');
                        var dirs = fileDirectoryName.Split('/');
                        var dirName = "effect_" + dirs[dirs.Length - 1];
                        var effectDir = transform.Find(dirName);

                        if (effectDir == null)
                        {
                            effectDir = UnityExtend.CreateLocalEmptyChild(gameObject, dirName).transform;
                        }

                        // The name is cut at the first dot, so "a.png" gives "a" and "a.b.png"
                        // also gives "a". Resources.Load expects a path without an extension.
                        var files = fi.Name.Split('.');
                        var emptyObj = UnityExtend.CreateLocalEmptyChild(effectDir.gameObject, files[0]);
                        // Continuing the example, the path is "effect/fire/a". Only the last
                        // folder name is used, not the full relative path.
                        var resPath = EffectPath + dirs[dirs.Length - 1] + "/" + files[0];
                        if (effectType == EffectType.Image)
                        {
                            var imgEffect = emptyObj.AddComponent<UnityEngine.UI.Image>();
                            var sprt = Resources.Load<Sprite>(resPath);
                            Log.Info("sprite: " + sprt);
                            imgEffect.sprite = sprt;
                            imgEffect.SetNativeSize();
                        }
                        else
                        {
                            var rawImgEffect = emptyObj.AddComponent<UnityEngine.UI.RawImage>();
                            var texture = Resources.Load<Texture2D>(resPath);
                            Log.Info("texture: " + texture);
                            rawImgEffect.texture = texture;
                            rawImgEffect.SetNativeSize();
                        }
                    }
                }
            }
        }

        public enum EffectType
        {
            Image,
            rawImage,
        }
    }
}
