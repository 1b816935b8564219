/*
 * Holds the stories and answers a run of intents with a response from the first story that matches
 * the longest possible recent end of that run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace StorysUtils
{
    public class StorysManager
    {
        private List<Story> _stories = new List<Story>();

        public StorysManager() {}

        public void createStory(String name){
            // Names are unique by exact, case-sensitive comparison, and a duplicate is only
            // logged.
            Story story = _stories.Find(s => s.getName() == name);
            if (story == null)
            {
                _stories.Add(new Story(name));
            }else{
                Debug.Log("Ya existe una story con ese nombre");
            }
        }

        public void addStoryStep(String storyName, String intent, String response){
            Story story = _stories.Find(s => s.getName() == storyName);
            if(story != null){
                story.addStoryStep(new StoryStep(intent, response));
            }else{
                Debug.Log("No se encontró ninguna story");
            }
        }

        public int getCantStorys(){
            return _stories.Count;
        }

        public void addStory(Story story){
            Story storyFind = _stories.Find(storyF=> storyF.getName()==story.getName());
            if(storyFind==null)
                _stories.Add(story);
            else
                Debug.Log("ya existe esa story");
        }

        public int getMaxLengthOfStorys(){
            int max = 0;
            for (int i = 0; i < getCantStorys(); i++){
                int len = _stories.ElementAt(i).getLength();
                if (len > max)
                {
                    max = len;
                }
            }
            return max;
        }
        
        public string getUtter(String[] intents){
            // Keeps the last N intents, where N is the longest story length. With fewer than N
            // intents, Skip gets a negative count and keeps them all; with no stories, nothing is
            // kept.
            intents = intents.Skip(intents.Length - getMaxLengthOfStorys()).ToArray();//conseguir los ultimos intents donde intents.length = storyMaxLengt()
            // Tries suffixes from longest to shortest, and for each one tries the stories in
            // insertion order. The first story whose opening steps equal the suffix answers with
            // the step matching the last intent. For example, intents [a, b, c] with a longest
            // story of 2 become [b, c]. A story b, c, ... returns its second response; otherwise a
            // story starting with c returns its first.
            for (int i = 0; i < intents.Length; i++)
            {
                //salteo la muestra de intents equivalente a la cantidad iterada
                string[] suffix = intents.Skip(i).ToArray();
                for (int j = 0; j < _stories.Count; j++)
                {
                    Story story = _stories.ElementAt(j);
                    if (story.matchTheBeginning(suffix))
                    {
                        return story.getStep(suffix.Length-1).getResponse();
                    }    
                }
            }
            // This fallback is returned when nothing matches, including for an empty intent list.
            // Its first word "text" is the one HandleAction.execute sends to HandleText.
            return "text No puedo formularte una respuesta acorde, disculpame";
        }

        public override string ToString()
        {
            string s =  "Las Storys son: \n";
            for (int i = 0; i < _stories.Count; i++)
            {
                s +=  _stories.ElementAt(i).ToString() + "\n";
            }
            return s;
        }
    }
}
