namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Linear is 0 and the default. TCB adds tension, continuity and bias controls to a Catmull-Rom
    /// style curve.
    /// </summary>
    public enum CurvyInterpolation
    {
        /// <summary>
        /// Linear
        /// </summary>
        Linear,
        /// <summary>
        /// CatmullRom
        /// </summary>
        CatmullRom,
        /// <summary>
        /// TCB
        /// </summary>
        TCB,
        /// <summary>
        /// Bezier
        /// </summary>
        Bezier
    }
    /// <summary>
    /// Each name lists the two axes kept, and the third is dropped. XZ is the ground plane in
    /// Unity, where Y is up.
    /// </summary>
    public enum CurvyPlane
    {
        /// <summary>
        /// Plane consists of X,Y coordinates
        /// </summary>
        XY,
        /// <summary>
        /// Plane consists of X,Z coordinates
        /// </summary>
        XZ,
        /// <summary>
        /// Plane consists of Y,Z coordinates
        /// </summary>
        YZ
    }
    /// <summary>
    /// Clamp is 0 and the default. Loop wraps a value past the end back to the start, while
    /// PingPong runs it back the other way.
    /// </summary>
    public enum CurvyClamping
    {
        /// <summary>
        /// Clamp (what else?)
        /// </summary>
        Clamp,
        /// <summary>
        /// Loop
        /// </summary>
        Loop,
        /// <summary>
        /// Ping-Pong
        /// </summary>
        PingPong
    }
    /// <summary>
    /// None is 0, so a new field applies no orientation.
    /// </summary>
    public enum CurvyOrientation
    {
        /// <summary>
        /// No orientation
        /// </summary>
        None,
        /// <summary>
        /// Dynamic
        /// </summary>
        Dynamic,
        /// <summary>
        /// Static (based on TransformUp)
        /// </summary>
        Static
    }

    /// <summary>
    /// None is 0, the default swirl.
    /// </summary>
    public enum CurvyOrientationSwirl
    {
        None,
        Segment,
        AnchorGroup,
        AnchorGroupAbs
    }

    /// <summary>
    /// Update method for CurvySpline Control Points Mode 'Transform'
    /// </summary>
    public enum CurvyUpdateMethod
    {
        /// <summary>
        /// Update is 0, the default update method.
        /// </summary>
        Update,
        /// <summary>
        /// LateUpdate runs after every Update in the frame, so it sees transforms moved during
        /// Update.
        /// </summary>
        LateUpdate,
        /// <summary>
        /// FixedUpdate follows the physics step, which may run zero or several times in one frame.
        /// </summary>
        FixedUpdate
    }

    /// <summary>
    /// Specifies the position mode to use
    /// </summary>
    public enum CurvyPositionMode
    {
        /// <summary>
        /// Interprets an input value as a relative value between 0 and 1. When using this mode with CurvySpline.Interpolate() 
        /// any return value will also be relative (0..1)
        /// </summary>
        Relative,

        /// <summary>
        /// Interprets an input value as a World Unit (meters) distance from the starting point of the CurvySpline
        /// </summary>
        WorldUnits
    }

    /// <summary>
    /// Repeating mode to use for CurvySpline.Resample()
    /// </summary>
    public enum CurvyRepeatingOrderEnum
    {
        /// <summary>
        /// Pick random spline
        /// </summary>
        Random,
        /// <summary>
        /// Pick in row
        /// </summary>
        Row        
    }


    /// <summary>
    /// Specifies how CurvySplineSegment's A and B orientations are controlled
    /// </summary>
    public enum OrientationModeEnum
    {
        /// <summary>
        /// No influence over orientation
        /// </summary>
        None,
        /// <summary>
        /// The orientation is set to the approprate values defined in the controlpoints. If no orientation is available there, 
        /// it will use the not-set orientation from the next ControlPoint (i.e. ControlPoint[i].OrientationA = Vector3.zero), searching up to the last ControlPoint
        /// </summary>
        Orientation,
        /// <summary>
        /// It will use the tangent direction as orientation
        /// </summary>
        Tangent
    }
    /// <summary>
    /// This orientation control will tell a Mover how to handle the 'axis' setting
    /// </summary>
    public enum OrientationAxisEnum
    {
        /// <summary>
        /// Up
        /// </summary>
        Up,
        /// <summary>
        /// Down
        /// </summary>
        Down,
        /// <summary>
        /// Forward
        /// </summary>
        Forward,
        /// <summary>
        /// Backward
        /// </summary>
        Backward,
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right
    }
    /// <summary>
    /// BezierModes to use when inserting a new ControlPoint
    /// </summary>
    public enum CurvyBezierModeEnum
    {
        /// <summary>
        /// Bezier mode only
        /// </summary>
        None,
        /// <summary>
        /// Use Direction mode
        /// </summary>
        Direction,
        /// <summary>
        /// Use Length mode
        /// </summary>
        Length,

        /// <summary>
        /// use Connections mode too
        /// </summary>
        Connections = 4,
        /// <summary>
        /// use Combine and Connections mode
        /// </summary>
        Combine = 8
    }

    /// <summary>
    /// Advanced BezierModes to use when inserting a new ControlPoint
    /// </summary>
    public enum CurvyAdvBezierModeEnum
    {
        /// <summary>
        /// Bezier mode only
        /// </summary>
        None,
        /// <summary>
        /// use Direction mode, too
        /// </summary>
        Direction,
        /// <summary>
        /// use Length mode, too
        /// </summary>
        Length,
        /// <summary>
        /// use Combine mode as well
        /// </summary>
        Combine = 8
    }
}
