/*
 * Drives the composer screen. Start creates one button per library animation, numbering layers in
 * the order the library dictionary enumerates. SetupAnimation accepts one pick per layer, hides
 * that layer's buttons and collects its atomic steps. ExecuteAnimationSelected packs the collected
 * steps into a new composite Block with the current loop, lock, speed and intensity settings and
 * hands it to the preview avatar. SaveCompuestAnimation needs a composite built by an earlier
 * execute; it clones it under the typed name, persists it through AnimationLibrary and adds a
 * button for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACTool;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace ACUI
{
    public class AnimatorComposerUI : MonoBehaviour
    {
        /// <summary>
        /// Static reference that AnimationDataButton uses to report clicks.
        /// </summary>
        public static AnimatorComposerUI interfaceController;
        
        [Header("Animation Composer Avatar Preview")]
        public AnimationComposer animCompAvatar;
        
        [Header("Buttons AnimData transform Configs")]
        public GameObject btnAnimDataPrefab;
        public Transform animDataContent;

        [Header("Animation Selected Configs")]
        public GameObject animSelectInfoPrefab;
        public Transform animSelectInfoContent;
        public TMP_InputField animSaveInput;
        public GameObject animSaveContent;
        
        [Header("Animations Option Config")]
        [SerializeField] private TMP_InputField loopCounterInput;
        [SerializeField] private Toggle lockSelected;
        [SerializeField] private Toggle loopSelected;
        /// <summary>
        /// Loop count parsed from the input field. It falls back to 0 when the text is not a whole
        /// number.
        /// </summary>
        [SerializeField] private int loopCounter;
        
        [SerializeField] private TextMeshProUGUI speedTxt;
        [SerializeField] private Slider speedSlider;
        [SerializeField] private float animSpeed;
        
        [SerializeField] private TextMeshProUGUI intensityTxt;
        [SerializeField] private Slider intensitySlider;
        [SerializeField] private float animIntensity;
        
        /// <summary>
        /// One toggle per library layer, indexed like the buttons' layer indexes, so its order must
        /// match the library's layer order.
        /// </summary>
        public List<Toggle> filtersBtn = new List<Toggle>();
        
        private List<AnimationDataButton> buttonsAnimData = new List<AnimationDataButton>();
        /// <summary>
        /// Flat list of atomic steps, in the order the user picked them.
        /// </summary>
        [SerializeField] private List<AnimationAtomicData> animsSelected = new List<AnimationAtomicData>();
        private List<GameObject> animInfoObjs = new List<GameObject>();
        /// <summary>
        /// Layer indexes that already have a pick. It blocks a second pick from the same layer.
        /// </summary>
        [SerializeField] private List<int> layersSelected = new List<int>();

        /// <summary>
        /// Composite built by the last execute. SaveCompuestAnimation refuses to save until one
        /// exists.
        /// </summary>
        private AnimationCompuestData animComp;

        private void Awake()
        {
            if (interfaceController != null && interfaceController != this)
            {
                // Destroys only this component, leaving the GameObject in place.
                Destroy(this);
                return;
            }

            interfaceController = this;
        }

        private void Start()
        {
            loopCounter = 0;
            animSpeed = 1f;
            animIntensity = 1f;

            SetupButtons();
        }

        public void ExecuteAnimationSelected()
        {
            if (animsSelected.Count <= 0) return;
            
            // The copy matters because ClearSelectedAnims clears animsSelected; without it, the
            // composite handed to the avatar would lose its steps.
            List<AnimationAtomicData> animsToStore = new List<AnimationAtomicData>(animsSelected); //Guardar copia de las referencias de los SO

            animCompAvatar.ClearAnims();

            // A new instance on every execute, so a composite saved earlier is not changed by
            // later runs.
            animComp = ScriptableObject.CreateInstance<AnimationCompuestData>();
            animComp.animaciones = animsToStore;

            foreach (var atomicAction in animsToStore)
            {
                List<string> tags = atomicAction.GetTags();
                // Tags from all steps are merged in step order, and duplicates are kept.
                if (tags != null) animComp.tags.AddRange(tags);
            }

            Block newBlock = new Block(
                animComp, loopSelected.isOn, loopCounter, lockSelected.isOn, animSpeed, animIntensity);

            animCompAvatar.AddBlock(newBlock);
        }

        public void SetupAnimation(int layerIndex, AnimationDataBase animData)
        {
            // Only the first pick per layer counts. For example, a second animation from layer 2
            // is ignored until ClearSelectedAnims runs.
            if (!layersSelected.Contains(layerIndex))
            {
                layersSelected.Add(layerIndex);
                
                // Switching off this layer's toggle and refreshing hides every button of that
                // layer, including the one just clicked.
                filtersBtn[layerIndex].isOn = false;
                UpdateUIAnimData();
                
                animsSelected.AddRange(animData.GetAtomicAnimations());
                
                var newInfo = Instantiate(animSelectInfoPrefab, animSelectInfoContent);
                newInfo.GetComponentInChildren<TextMeshProUGUI>().text = animData.nombre;
                animInfoObjs.Add(newInfo);
            }
        }

        public void ClearSelectedAnims()
        {
            layersSelected.Clear();
            animsSelected.Clear();

            foreach (var animObjInfo in animInfoObjs)
            {
                Destroy(animObjInfo);
            }
            
            animInfoObjs.Clear();
            UpdateUIClearFilter();
        }

        private void SetupButtons()
        {
            // Counts every dictionary key, including layers with no animations, so the index stays
            // equal to the key's position and matches filtersBtn.
            int indexLayer = 0;
            foreach (var pair in AnimationLibrary.instanceLibrary.animations)
            {
                for (int i = 0; i < pair.Value.Count; ++i)
                {
                    CreateNewButton(AnimationLibrary.instanceLibrary.animations[pair.Key][i], indexLayer);
                }

                indexLayer++;
            }
            
            Debug.Log($"<b>Load {buttonsAnimData.Count} animations</b>");
        }

        private void CreateNewButton(AnimationDataBase animData, int layerIndex)
        {
            var obj = Instantiate(btnAnimDataPrefab, animDataContent);
            var btnComponent = obj.GetComponent<AnimationDataButton>();
            btnComponent.SetupBtn(layerIndex, animData);
            
            buttonsAnimData.Add(btnComponent);
        }

        public void UpdateUIAnimData()
        {
            foreach (var btnAnimation in buttonsAnimData)
            {
                btnAnimation.Filter(filtersBtn);
            }
        }

        public void UpdateUIClearFilter()
        {
            foreach (var toggle in filtersBtn)
            {
                toggle.isOn = true;
            }
            UpdateUIAnimData();
        }
        
        public void UpdateLoopValue()
        {
            // TryParse also accepts negative numbers.
            loopCounter = int.TryParse(loopCounterInput.text, out int value) ? value : 0;
        }
        
        public void StopAnimationOnAvatar()
        {
            animCompAvatar.ClearAnims();
        }

        public void UpdateSpeedValue()
        {
            animSpeed = speedSlider.value;
            // Shows one decimal place. For example, 1.27 is displayed as "1.3".
            speedTxt.text = animSpeed.ToString("0.0");
        }
        
        public void UpdateIntensityValue()
        {
            animIntensity = intensitySlider.value;
            // Shows two decimal places. For example, 0.456 is displayed as "0.46".
            intensityTxt.text = animIntensity.ToString("0.00");
        }
        
        public void GoBackToMenu()
        {
            SceneManager.LoadScene("Menu");
        }

        public void SaveCompuestAnimation()
        {
            string animName = animSaveInput.text;

            // Needs a non-empty name and a composite with at least one step. The Unity bool
            // conversion also treats a destroyed composite as missing.
            if (animName == "" || (!animComp) || animComp.animaciones.Count <= 0)
            {
                return;
            }

            animSaveContent.SetActive(false);

            // Saves a clone, so the stored entry is a separate object. Instantiate gives the clone
            // a "(Clone)" suffix, which the typed name then replaces; that name also becomes the
            // file name.
            animComp = Instantiate(animComp);
            animComp.name = animName;
            animComp.nombre = animName;
            
            AnimationLibrary.instanceLibrary.SetupNewAnimationCompuest(animComp);
            // Count - 1 places the new button in the last layer, which is "Compuest" given the
            // library's layer list.
            CreateNewButton(animComp, AnimationLibrary.instanceLibrary.animations.Count - 1);
        }
    }
}
