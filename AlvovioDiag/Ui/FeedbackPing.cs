/*
 * Sends a silent ping with the module set to Feedback, carrying the rating and the comment as text
 * parameters.
 */
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui
{
    public class FeedbackPing : Ping
    {
        public void Send(int rate, string comment)
        {
            Module = "Feedback";
            ParameterList.Add(new Parameter("Rate", rate.ToString()));
            ParameterList.Add(new Parameter("Comment", comment));
            SendSilentPing();
        }
    }
}
