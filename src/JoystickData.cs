/*
 * Plain holder for one joystick reading: the angle in several forms, power, and x and y, with no
 * logic.
 */
namespace XXEngine {

    public class JoystickData {

        public float radians;
        public float angle;
        public float angle360;
        public float power;
        public float x;
        public float y;

    } // JoystickData

} // XXEngine
