/*
 * Handles a link that opens one character's video wagon. The first path segment after the root is
 * read as a character id. It is matched against the character list already loaded by
 * WagonCharacterDataProvider. When a character matches, that character is stored on WagonManager
 * and the VideoWagon scene is loaded.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class CharacterAction : UrlSchemeAction
    {
        public CharacterAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;

            _type = ActionType.Character;
        }

        bool HasValidCharacterResponse ()
        {
            return WagonCharacterDataProvider.Instance.CharacterResponse != null && WagonCharacterDataProvider.Instance.CharacterResponse.data != null;
        }
        
        bool HasValidParameters ()
        {
            // Segment 0 is always the root "/" from System.Uri, so at least two entries are needed
            // before index 1 can hold the id.
            return _parameters != null && _parameters.Length > 1;
        }

        public override bool CanExecute()
        {
            // The checks run in order and stop at the first false one. A missing or short path is
            // rejected before the character data is read.
            return HasValidParameters() && HasValidCharacterResponse() && HasNoPendingWindow() && HasNoScenarioConflict();
        }

        public override void Execute()
        {
            if (CanExecute())
            {
                string characterId = _parameters[1];
                
                CharacterCollection characters = WagonCharacterDataProvider.Instance.CharacterResponse.data;
                
                // string.Equals is ordinal and case-sensitive. Only the first match is used. If no
                // id matches, nothing happens.
                foreach (CharacterData chr in characters.characters)
                {
                    if (string.Equals(chr.id, characterId))
                    {
                        WagonManager.Character = chr;
                        SceneManager.Instance.LoadScene(SceneData.SceneCategory.VideoWagon, true);
                        break;
                    }
                }
            }
        }
    }
}
