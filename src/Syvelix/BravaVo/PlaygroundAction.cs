/*
 * Routes a playground link either to a named minigame scene or to the playground itself. The first
 * path segment after the root picks the game. A name it does not know, or a game whose
 * downloadable bundle is not ready, falls back to the playground scene.
 */
using System;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class PlaygroundAction : UrlSchemeAction
    {
        public PlaygroundAction (string[] parameters, bool launch)
        {
            _parameters = parameters;
            _launch = launch;

            _type = ActionType.Playground;
        }

        public override bool CanExecute()
        {
            return HasNoPendingWindow() && HasNoScenarioConflict();
        }
        
        public override void Execute()
        {
            if (_parameters.Length > 1)
            {
                HandleEnterMinigames(_parameters[1]);
            }
            else
            {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
            }
        }
        
        /// <summary>
        /// The names are compared with ordinal, case-sensitive equality. Games other than those
        /// three load their scene unconditionally.
        /// </summary>
        void HandleEnterMinigames(string minigame)
        {
            // This flag gathers every fallback case, so the playground scene is loaded once, in a
            // single place at the end.
            bool shouldEnterPlayground = false;
            
            if ( string.Equals(minigame, "memory")) {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.MemoryGame, true);
            }
            else if (string.Equals(minigame, "lupi_and_animals"))
            {
                // The animals, puzzle and coloring book games depend on BundlesManager resources.
                // If the manager is missing or its resource reports not ready, the player is sent
                // to the playground instead of loading a scene that lacks its content.
                if (BundlesManager.Instance != null && BundlesManager.Instance.AnimalsResource.IsReady())
                {
                    SceneManager.Instance.LoadScene(SceneData.SceneCategory.AnimalsGame, true);
                }
                else
                {
                    shouldEnterPlayground = true;
                }
            }
            else if ( string.Equals(minigame, "shadows")) {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.ShadowsGame, true);
            }
            else if (string.Equals(minigame, "papertoy")) {
                
            }
            else if ( string.Equals(minigame, "puzzle")) {
                if (BundlesManager.Instance != null && BundlesManager.Instance.PuzzlesResource.IsReady())
                {
                    SceneManager.Instance.LoadScene(SceneData.SceneCategory.PuzzlesGame, true);
                }
                else
                {
                    shouldEnterPlayground = true;
                }
            }
            else if (string.Equals(minigame, "learn_to_draw")) {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.LearnToDrawGame, true);
            }
            else if ( string.Equals(minigame, "connect_dots")) {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.ConnectDotsGame, true);
            }
            else if ( string.Equals(minigame, "piano")) {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.MagicPianoGame, true);
            }
            else if ( string.Equals(minigame, "coloring_book")) {
                if (BundlesManager.Instance != null && BundlesManager.Instance.ColoringBookResource.IsReady())
                {
                    SceneManager.Instance.LoadScene(SceneData.SceneCategory.ColoringBookGame, true);
                }
                else
                {
                    shouldEnterPlayground = true;
                }
            }
            else {
                shouldEnterPlayground = true;
            }
            
            if (shouldEnterPlayground)
            {
                SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
            }
        }
    }
}
