/*
 * Shows one library animation as a list button. SetupBtn stores its layer index and data and
 * displays the nombre; a click forwards both to the AnimatorComposerUI singleton. Filter shows or
 * hides the button based on the toggle at its layer index.
 */
using System.Collections.Generic;
using ACTool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ACUI
{
    public class AnimationDataButton : MonoBehaviour
    {
        public TextMeshProUGUI animNameTxt;

        /// <summary>
        /// Index into the toggle list passed to Filter, so it must be within that list's range.
        /// </summary>
        [SerializeField] private int indexLayer;
        [SerializeField] private AnimationDataBase animData;

        public void SetupBtn(int indexLayer, AnimationDataBase animData)
        {
            this.indexLayer = indexLayer;
            this.animData = animData;
            animNameTxt.text = animData.nombre;
        }

        public void SelectAnimationData()
        {
            AnimatorComposerUI.interfaceController.SetupAnimation(indexLayer, animData);
        }

        /// <summary>
        /// Changes the active state only when it differs from what the toggle asks for. A layer
        /// index beyond the list throws ArgumentOutOfRangeException.
        /// </summary>
        public void Filter(List<Toggle> filters)
        {
            if (gameObject.activeSelf && !filters[indexLayer].isOn)
            {
                gameObject.SetActive(false);
            }
            else if (!gameObject.activeSelf && filters[indexLayer].isOn)
            {
                gameObject.SetActive(true);
            }
        }

        public void ClearFilter()
        {
            gameObject.SetActive(true);
        }
    }
}
