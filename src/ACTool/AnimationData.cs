/*
 * Defines the animation assets as ScriptableObjects and the library that loads them. An atomic
 * animation carries a trigger name and an integer layer, and a composite holds a list of atomic
 * ones; both answer GetAtomicAnimations, so callers can treat either as a flat list of steps.
 * AnimationLibrary keeps a static reference to itself and fills a dictionary keyed by layer name
 * in Awake. Ordinary layers load assets from Resources, one folder per emotion, while the
 * "Compuest" layer is rebuilt from .json text files on disk. SetupNewAnimationCompuest writes a
 * composite in the same line format that LoadAnimationsData parses, so a saved composite comes
 * back on the next load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

/*Estructura creada para poder almacenar las animaciones atomicas y compuestas
por si en el futuro se instancíen nuevos tipos de animaciones.
 */
namespace ACTool
{
    /// <summary>
    /// Shared base for both animation kinds. nombre is the display name that GetAnimationData and
    /// the UI buttons use, separate from the Unity object name.
    /// </summary>
    public abstract class AnimationDataBase : ScriptableObject
    {
        [FormerlySerializedAs("Nombre")] public string nombre;
        [FormerlySerializedAs("Tags")] public List<string> tags = new List<string>();

        /// <summary>
        /// Each concrete kind reduces itself to an ordered list of atomic steps, which is what the
        /// composer collects and plays.
        /// </summary>
        public abstract List<AnimationAtomicData> GetAtomicAnimations();
        public List<string> GetTags() => tags;
    }

    [CreateAssetMenu(fileName = "Data AA", menuName = "ScriptableObjects/AnimationAtomicData", order = 1)]
    public class AnimationAtomicData : AnimationDataBase, IEquatable<AnimationDataBase>
    {
        [FormerlySerializedAs("Trigger")]
        public string trigger;
        [FormerlySerializedAs("Layer")]
        public int layer;
        
        /// <summary>
        /// Compares Unity object names only, so trigger, layer, tags and nombre play no part in
        /// equality.
        /// </summary>
        public bool Equals(AnimationDataBase other)
        {
            return other.name == name;
        }

        /// <summary>
        /// Returns a new one-element list holding this asset, so an atomic animation looks like a
        /// composite with a single step.
        /// </summary>
        public override List<AnimationAtomicData> GetAtomicAnimations()
        {
            var temp = new List<AnimationAtomicData>();
            temp.Add(this);
            return temp;
        }
    }

    [CreateAssetMenu(fileName = "Data AC", menuName = "ScriptableObjects/AnimationCompuestData", order = 2)]
    public class AnimationCompuestData : AnimationDataBase
    {
        [FormerlySerializedAs("Animaciones")] 
        public List<AnimationAtomicData> animaciones;

        /// <summary>
        /// Returns the stored list itself, not a copy, so any change a caller makes to the result
        /// changes this composite.
        /// </summary>
        public override List<AnimationAtomicData> GetAtomicAnimations()
        {
            return animaciones;
        }
    }

    public class AnimationLibrary : MonoBehaviour
    {
        /// <summary>
        /// Static reference set in Awake, which AnimatorComposerUI reads to build its buttons and
        /// to save composites.
        /// </summary>
        public static AnimationLibrary instanceLibrary;

        /// <summary>
        /// Each name becomes one dictionary key, in this order. "Compuest" gets the file-based
        /// branch in LoadAnimationsData, and SaveCompuestAnimation gives new composites the index
        /// animations.Count - 1, which matches "Compuest" being placed last here.
        /// </summary>
        [SerializeField] private List<string> layersNames = new List<string>
        {
            "BaseLayer",
            "BothArmsLayer",
            "FaceLayer",
            "LeftArmLayer",
            "LeftHandLayer",
            "LegsLayer",
            "RightArmLayer",
            "RightHandLayer",
            "TorsoLayer",
            "Compuest"
        };
        
        /// <summary>
        /// Subfolder names under every ordinary layer: nine ordinary layers times seven emotions
        /// gives 63 Resources.LoadAll calls.
        /// </summary>
        [SerializeField] private List<string> emotionsNames = new List<string>
        {
            "Base", "Alegria", "Confianza", "Enojo", "Miedo", "Sorpresa", "Tristeza",
        };
        
        /// <summary>
        /// Path relative to a Resources folder. The composite branch also joins it under
        /// Assets/Resources/ to reach the same folder on disk.
        /// </summary>
        [SerializeField] private string resourcesPath = "ScriptableObjects/AC_Anims_data/";
        
        /// <summary>
        /// Layer name mapped to its animations. Keys are added with Add, so a duplicate name in
        /// layersNames makes loading throw.
        /// </summary>
        public Dictionary<string, List<AnimationDataBase>> animations = new Dictionary<string, List<AnimationDataBase>>();

        private void Awake()
        {
            if (instanceLibrary != null && instanceLibrary != this)
            {
                Destroy(this);
            }
            else
            {
                instanceLibrary = this;
            }
            
            // Runs in Awake, so the dictionary is already filled when
            // AnimatorComposerUI.SetupButtons runs in Start.
            LoadAnimationsData();
        }
        
        private void LoadAnimationsData()
        {
            foreach (var layer in layersNames)
            {
                animations.Add(layer, new List<AnimationDataBase>());

                if (!layer.Equals("Compuest"))
                {
                    foreach (var emotion in emotionsNames)
                    {
                        // For example, layer "FaceLayer" and emotion "Alegria" load every
                        // AnimationDataBase asset under resourcesPath/FaceLayer/Alegria. A missing
                        // or empty folder adds nothing.
                        var dataAnim = Resources.LoadAll<AnimationDataBase>(Path.Combine(resourcesPath, layer, emotion));
                        animations[layer].AddRange(dataAnim);
                    }
                }
                else
                {
                    // Composites are read straight from disk, and only from the "Base" subfolder,
                    // resolved against the current working directory. If that folder does not
                    // exist, Directory.GetFiles throws.
                    var pathFiles = Path.Combine(Directory.GetCurrentDirectory(), "Assets/Resources/", resourcesPath, layer, "Base");
                    var filesArray = Directory.GetFiles(pathFiles);

                    foreach (var filePath in filesArray)
                    {
                        // Only .json files are parsed. Any other file in the folder is skipped.
                        if (filePath.EndsWith(".json"))
                        {
                            AnimationCompuestData animCompAux = new AnimationCompuestData();
                            
                            var reader = new StreamReader(File.OpenRead(filePath));
                            // The first line must be the name header, and the prefix is stripped
                            // by its length. For example, "//AnimDBName:Wave" becomes "Wave". An
                            // empty file makes ReadLine return null and the Remove call throw.
                            animCompAux.name = reader.ReadLine().Remove(0, ("//AnimDBName:").Length);
                            animCompAux.nombre = animCompAux.name;
                            animCompAux.animaciones = new List<AnimationAtomicData>();
                            
                            string line;
                            // Lines without the atomic marker are skipped. Each marker line
                            // consumes the next two lines as trigger and then layer, so those
                            // three lines must stay together and in that order.
                            while ((line = reader.ReadLine()) != null)
                            {
                                if (line.StartsWith("//AnAtDName:"))
                                {
                                    // These rebuilt steps get only name, trigger and layer. nombre
                                    // stays unset and tags stay empty, because the file format
                                    // does not hold them.
                                    AnimationAtomicData dataAtomicAux = new AnimationAtomicData();
                                    dataAtomicAux.name = line.Remove(0, ("//AnAtDName:").Length);
                                    dataAtomicAux.trigger = reader.ReadLine().Remove(0, "//AnAtDTrigger:".Length);
                                    // int.Parse throws if the layer line is not a whole number.
                                    dataAtomicAux.layer = int.Parse(reader.ReadLine().Remove(0, ("//AnAtDLayer:").Length));
                                
                                    animCompAux.animaciones.Add(dataAtomicAux);
                                }
                            }
                            reader.Close();

                            animations[layer].Add(animCompAux);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over every layer that returns the first animation whose nombre matches, or
        /// null if none does.
        /// </summary>
        public AnimationDataBase GetAnimationData(string name)
        {
            foreach (var layer in animations.Keys)
            {
                foreach (var anim in animations[layer])
                {
                    if (anim.nombre == name) return anim;
                }
            }

            return null;
        }

        public void SetupNewAnimationCompuest(AnimationDataBase animComp)
        {
            // The file name comes from the Unity object name. File.Create overwrites an existing
            // file with the same name.
            var pathFiles = Path.Combine(Directory.GetCurrentDirectory(), "Assets/Resources/", resourcesPath, "Compuest/Base/", $"{animComp.name}.json");

            var writerStream = new StreamWriter(File.Create(pathFiles));
            
            // Writes one header line, then three lines per atomic step in the order
            // LoadAnimationsData expects. Tags and nombre are not written.
            writerStream.WriteLine($"//AnimDBName:{animComp.name}");
            foreach (var animData in animComp.GetAtomicAnimations())
            {
                writerStream.WriteLine($"//AnAtDName:{animData.name}");
                writerStream.WriteLine($"//AnAtDTrigger:{animData.trigger}");
                writerStream.WriteLine($"//AnAtDLayer:{animData.layer}");

                Debug.Log("Nombre: " + $"{animData.name}" + "//Trigger: " + $"{animData.trigger}" + "//Layer: " + $"{animData.layer}");
            }
            writerStream.Close();
            
            // Also added in memory, so the new composite is usable without reloading.
            animations["Compuest"].Add(animComp);
        }
    }
}
