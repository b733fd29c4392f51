/*
 * Sends Unity Analytics custom events. At start-up these are the launch number, gamepad presence,
 * and device and GPU identifiers; later come the chosen complexity and the play time on quit. For
 * each finished game a win or defeat event is sent, and its name carries the whole game serialized
 * as JSON. Every event goes through CustomEvent, which attaches a single number under the key
 * value.
 */
using System;
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Newtonsoft.Json;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.Analytics;

namespace App.Stats
{
    public class AnalyticsController : ActiveComponent
    {
        /// <summary>
        /// A flat snapshot of one game step for the result JSON. When the step has no racing result
        /// or meta object, target stays null, items stays empty and the numeric fields stay zero.
        /// </summary>
        [System.Serializable]
        class StepStats
        {
            public string target;
            public bool virus;
            public bool fog;
            public int roadP1;

            public int number;
            public int score;

            public float starttime;
            public float startprotein;

            public float endtime;
            public float endprotein;

            public List<string> items = new List<string>();

            public StepStats(int i, GameStep step)
            {
                virus = step.NodeWithVirus;
                fog = step.NodeWithFog;
                // A value of -1 marks a step that has no branch.
                roadP1 = -1;
                if (step.Branch != null)
                {
                    roadP1 = step.Branch.Data.P1;
                }

                number = i;

                RacingResult result = step.RacingResult;

                if (result != null && result.MetaObject != null)
                {
                    target = result.MetaObject.Data.Type.ToString();
                    
                    score = result.Score;

                    starttime = result.StartOutrunTime;
                    endtime = result.EndOutrunTime;

                    startprotein = result.StartPoints;
                    endprotein = result.EndPoints;
                    
                    foreach (var item in result.Items)
                    {
                        items.Add(item.ToString());
                    }
                }
            }
        }

        [System.Serializable]
        class GameStats
        {
            public GameResults result;

            public List<StepStats> steps = new List<StepStats>();

            /// <summary>
            /// Numbers the steps oldest first. A Stack enumerates from the most recently pushed
            /// item, so counting down from Count and then reversing gives, for pushes A, B, C, the
            /// order A=1, B=2, C=3.
            /// </summary>
            public GameStats(GameResults gr, Stack<GameStep> stepsStack)
            {
                result = gr;

                int i = stepsStack.Count;

                foreach (var gameStep in stepsStack)
                {
                    steps.Add(new StepStats(i, gameStep));
                    i--;
                }

                steps.Reverse();
            }
        }

        protected override void OnInit()
        {
            _model.ComplexitySelectedEvent.AddListener(OnComplexitySelected);

            CustomEvent("Start:LNumber", _model.PersistentModel.LaunchNumber);
            CustomEvent("Gamepad:Present", InputController.IsGamepad() ? 1 : 0);

            // The device string is part of the event name, so each distinct model becomes its own
            // event, counted with value 1.
            CustomEvent("Device:"+ SystemInfo.deviceModel, 1);
            CustomEvent("GraphicsDeviceName:"+ SystemInfo.graphicsDeviceName, 1);
            CustomEvent("GraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor, 1);
        }

        void OnComplexitySelected()
        {
            CustomEvent(String.Format("Design:Complexity:{0}", _model.ComplexitySet.Complexity), 1);
        }

        void OnApplicationQuit()
        {
            CustomEvent("Quit:Time", Time.realtimeSinceStartup);
        }

        /// <summary>
        /// Static, so game-end code can report without a reference to this component. If building
        /// or serializing the stats throws, the error is logged and the event is still sent with an
        /// empty JSON part, so the win or defeat is still reported.
        /// </summary>
        public static void RegisterGameResult(GameResults gr, Stack<GameStep> steps)
        {
            var jsonString = string.Empty;
            
            try
            {
                var gameStats = new GameStats(gr, steps);

                jsonString = JsonConvert.SerializeObject(gameStats, Formatting.None, GlobalSettings.SerializerSettings);
            }
            catch (Exception ex)
            {
                Log.Error("while gathering stats {0} {1}", ex.Message, ex.StackTrace);
            }
                        
            var isw = gr.IsWin;
            // For example, a won game produces a name like GameResult:win:{...} with value 1,
            // while a defeat uses def and value 0.
            var eventName = string.Format("GameResult:{0}:{1}", isw ? "win" : "def", jsonString);

            Log.Debug(eventName);
            
            CustomEvent(eventName, isw ? 1 : 0);
        }

        /// <summary>
        /// Wraps one number in the dictionary that Analytics.CustomEvent expects, always under the
        /// key value.
        /// </summary>
        static void CustomEvent(string name, float value)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("value", value);
            Analytics.CustomEvent(name, dict);
        }
    }
}
