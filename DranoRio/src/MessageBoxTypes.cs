/*
 * Plain field-only types that carry dialog results and inputs. One holds a return value with a
 * description and buttons. Another adds a drawer number, a camera tag map and scanned pocket ids.
 * The third holds question text with its two button labels.
 */
using AlriTra.Common;
using System.Windows;

namespace DranoRio
{
    public class MsgResponse
    {
        public ReturnValue Value;
        public string Description;
        public ButtonOptions Buttons;

        public MsgResponse()
        {
            Buttons = ButtonOptions.Ok;
        }
    }

    public class PresentSigAcquiredResponse
    {
        public ReturnValue Value;
        public string Description;
        public int Drawer;
        /// <summary>
        /// Both collections start null, so callers must assign them before reading.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int> CameraTagData;
        public System.Collections.Generic.List<int> ScannedPocketIds;
    }


    public class QuestionData
    {
        public QuestionData() { }

        public QuestionData(string question, string trueButton, string falseButton)
        {
            QuestionText = question;
            TrueText = trueButton;
            FalseText = falseButton;
        }

        public string QuestionText;
        public string TrueText;
        public string FalseText;
    }
}
