/*
 * Pairs an intent with the response a story gives for it; ToString quotes both.
 */
using System;
using UnityEngine;
namespace StorysUtils
{
    [Serializable]
    public class StoryStep
    {
        private string _intent;
        private string _response;
        
        public StoryStep(string intent, string response){
            _intent = intent;
            _response = response;
        }

        /// <summary>
        /// With this constructor the response stays null.
        /// </summary>
        public StoryStep(string intent){
            _intent = intent;
        }

        public string getIntent(){
            return  _intent;
        }

        public string getResponse(){
            return _response;
        }

        public override string ToString()
        {
            // Renders as "intent" - "response"; a null response prints as empty quotes.
            return "\"" + this.getIntent() + "\" - \"" + this.getResponse() + "\"";
        }
    }
}
