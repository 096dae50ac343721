/*
 * Holds a list of CameraColor values, empty for each new instance.
 */
using System.Collections.Generic;

namespace AlriTra.Common
{
    public class Signature
    {
        public List<CameraColor> colors = new List<CameraColor>();
        public Signature()
        {
        }
    }
}
