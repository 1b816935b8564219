/*
 * A named, ordered list of steps, each pairing an intent with a response, that can be checked for
 * whether a sequence of intents matches its opening steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace StorysUtils
{
    [Serializable]
    public class Story : IComparable<Story>
    {
        private string _name;
        private List<StoryStep> _story = new List<StoryStep>();

        public Story(String name){
            _name = name;
        }

        public string getName(){
            return _name;
        }

        public StoryStep getStep(int index){
            return _story[index];
        }

        public void addStoryStep(StoryStep storyStep){
            _story.Add(storyStep);
        }

        public void removeStoryStep(int index){
            _story.RemoveAt(index);
        }

        public void updateStoryStep(int index, StoryStep storyStep){
            _story[index] = storyStep;
        }

        public int getLength(){
            return _story.Count;
        }

        public int CompareTo(Story other)
        {
            // Ordering is by name, ordinal and ignoring case.
            return string.Compare(_name, other.getName(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when intents equals the intents of the first intents.Length steps. A story with
        /// steps a, b, c matches ["a","b"] but not ["b"] or ["a","b","c","d"], and an empty array
        /// always matches.
        /// </summary>
        public bool matchTheBeginning(string[] intents){
            
            if (getLength() < intents.Length)
            {
                return false;
            }

            for (int i = 0; i < intents.Length; i++)
            {
                if (intents[i] != this.getStep(i).getIntent())
                {
                    return false;
                }
            }
            
            return true;
        }

        public override string ToString()
        {
            if (this.getLength() == 0)
            {
                return "[]";
            }
            string value = "[";
            // Every step but the last is followed by a comma, giving for example ["a" - "x","b" -
            // "y"].
            for (int i = 0; i < this.getLength()-1; i++)
            {
                value += _story[i].ToString() + ",";
            }
            value += _story[this.getLength()-1].ToString() + "]";
            return value;
        }
    }
}
