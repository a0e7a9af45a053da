// Stand-in for Realistic Car Controller's settings asset: holds the behavior type and steering switches.
public class RCC_Settings
{
    public enum BehaviorType { SemiArcade }

    public static RCC_Settings Instance = new RCC_Settings();

    public BehaviorType behaviorType;
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;

    // Lets callers test the settings like a Unity asset: if (!settings) return;
    public static implicit operator bool(RCC_Settings settings)
    {
        return (object)settings != null;
    }
}
