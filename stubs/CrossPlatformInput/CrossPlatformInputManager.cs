// Stand-in for Unity Standard Assets (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager): src's CustomJoystick names only VirtualAxis; plain.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public class VirtualAxis
        {
            public string name { get; private set; }
            public float GetValue { get; private set; }

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                GetValue = value;
            }
        }
    }
}
