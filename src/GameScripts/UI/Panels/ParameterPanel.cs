/*
 * Shows one row that compares a player's stat with the opponent's. The constructor looks up the
 * row's separator and three text labels by child name under the given object, and SetParameter
 * reuses those references each time it fills the row. So the constructor must run first, and the
 * object must have all four children.
 */
using UnityEngine.UI;
using UnityEngine;

namespace CockFighter.Client
{
    public class ParameterPanel
    {
        public GameObject paramObj, line;

        private Text _textParametrPlaer, _textNameParametr, _textParametrOpponent;

        public ParameterPanel(GameObject ParameterPanel)
        {
            paramObj = ParameterPanel;
            // Find returns null when no child has that exact name, so a missing child throws here,
            // in the constructor.
            line = ParameterPanel.transform.Find("Image_LineSeparator").gameObject;

            _textParametrPlaer = ParameterPanel.transform.Find("Text_ParametrPlaer").GetComponent<Text>();
            _textNameParametr = ParameterPanel.transform.Find("Text_NameParametr").GetComponent<Text>();
            _textParametrOpponent = ParameterPanel.transform.Find("Text_ParametrOpponent").GetComponent<Text>();
        }

        public void SetParameter(float param, float paramOpponent, string paramName, bool line = true, string dop = "")
        {
            paramObj.SetActive(true);

            // The higher value turns green and the other fades to 70% white; a tie makes both
            // green.
            if (param > paramOpponent)
            {
                _textParametrOpponent.color = new Color(1, 1, 1, 0.7f);
                _textParametrPlaer.color = Color.green;
            }
            else if (param < paramOpponent)
            {
                _textParametrPlaer.color = new Color(1, 1, 1, 0.7f);
                _textParametrOpponent.color = Color.green;
            }
            else
            {
                _textParametrPlaer.color = Color.green;
                _textParametrOpponent.color = Color.green;
            }

            // In "Streek" mode a positive value reads as wins, and zero or a negative value reads
            // as losses. For example, 4 shows "4 WON", -3 shows "3 LOST" and 0 shows "0 LOST".
            if (dop == "Streek") {
                _textParametrPlaer.text = param > 0 ? param + " WON" : Mathf.Abs(param) + " LOST";
                _textNameParametr.text = paramName;
                _textParametrOpponent.text = paramOpponent > 0 ? paramOpponent + " WON" : Mathf.Abs(paramOpponent) + " LOST";
                }
            else
            {
                _textParametrPlaer.text = param.ToString() + dop;
                _textNameParametr.text = paramName;
                _textParametrOpponent.text = paramOpponent.ToString() + dop;
            }

            // The line parameter hides the field of the same name, so this.line is needed to reach
            // the separator object.
            this.line.SetActive(line);
        }
    }
}
