// Stands in for Neurotec.Biometrics.Gui: NFaceView, the Windows Forms control that shows the face
// being captured (the face windows host it in a WindowsFormsHost). Nothing is captured here, so it
// shows an empty area.
using System.Windows.Forms;

namespace Neurotec.Biometrics.Gui
{
    public class NFaceView : Control
    {
        private NFace mFace;

        public NFace Face
        {
            get => mFace;
            set
            {
                mFace = value;
                Invalidate();
            }
        }
    }
}
