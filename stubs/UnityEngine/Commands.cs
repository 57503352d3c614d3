// Stand-in for the Unity engine, written for this project from how its scripts call it: the input
// and event system. The visitor's touches, button presses and the device's readings come as lines of
// text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Takes input lines until the input ends, then quits the app.
        /// </summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    Command(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e.InnerException ?? e).Message);
                }
            }
            Quit();
        }

        /// <summary>
        /// One input line: wait, click, down, drag, up, call, type, gps, tilt, gyro, heading, device
        /// or show.
        /// </summary>
        public static void Command(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            var rest = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "wait":
                    Wait(Number(rest[0]));
                    break;
                case "click":
                case "down":
                case "drag":
                case "up":
                    Pointer(words[0], Find(rest[0]), rest.Length > 2 ? new Vector2(Number(rest[1]), Number(rest[2])) : (Vector2)Input.mousePosition);
                    break;
                case "call":
                    Call(Find(rest[0]), rest[1], rest[2], string.Join(" ", rest.Skip(3)));
                    break;
                case "type":
                    Find(rest[0]).GetComponent<InputField>().text = string.Join(" ", rest.Skip(1));
                    break;
                case "gps":
                    Input.SetLocation(Number(rest[0]), Number(rest[1]));
                    break;
                case "tilt":
                    Input.acceleration = new Vector3(Number(rest[0]), Number(rest[1]), Number(rest[2]));
                    break;
                case "gyro":
                    Input.SetAttitude(new Quaternion(Number(rest[0]), Number(rest[1]), Number(rest[2]), Number(rest[3])));
                    break;
                case "heading":
                    Input.SetHeading(Number(rest[0]));
                    break;
                case "device":
                    Device(rest[0], rest[1] == "on");
                    break;
                case "show":
                    Console.WriteLine(Show(Find(rest[0])));
                    break;
                default:
                    throw new ArgumentException("Unknown input: " + line);
            }
        }

        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static GameObject Find(string name)
        {
            var go = GameObject.Find(name);
            if (go == null)
                throw new ArgumentException("No active object named " + name);
            return go;
        }

        static void Pointer(string kind, GameObject target, Vector2 position)
        {
            // Input.mousePosition is read-only in Unity; this stub sets it, so a later pointer
            // line without coordinates reuses this position.
            Input.mousePosition = position;
            var data = new PointerEventData { position = position };
            // Only the named object's own components get the event here, disabled ones included.
            // There is no raycast, no bubbling to parents and no down-then-up pairing before a
            // click, all of which Unity's event system does.
            foreach (var c in target.Components.ToList())
            {
                if (kind == "click" && c is IPointerClickHandler)
                    ((IPointerClickHandler)c).OnPointerClick(data);
                else if (kind == "down" && c is IPointerDownHandler)
                    ((IPointerDownHandler)c).OnPointerDown(data);
                else if (kind == "drag" && c is IDragHandler)
                    ((IDragHandler)c).OnDrag(data);
                else if (kind == "up" && c is IPointerUpHandler)
                    ((IPointerUpHandler)c).OnPointerUp(data);
            }
        }

        /// <summary>
        /// What a button's OnClick does: calls a public method of a component, with a number, true or
        /// false, a text, or the component of the named object that the parameter takes.
        /// </summary>
        static void Call(GameObject target, string componentName, string methodName, string arg)
        {
            var component = target.Components.First(c => c.GetType().Name == componentName);
            var method = component.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == (arg.Length > 0 ? 1 : 0));
            object[] args = null;
            if (arg.Length > 0)
            {
                var type = method.GetParameters()[0].ParameterType;
                args = new[]
                {
                    type == typeof(string) ? arg
                    : type == typeof(bool) ? bool.Parse(arg)
                    : type == typeof(int) ? int.Parse(arg, CultureInfo.InvariantCulture)
                    : type == typeof(float) ? (object)Number(arg)
                    : type == typeof(GameObject) ? Find(arg)
                    : Find(arg).GetComponent(type)
                };
            }
            method.Invoke(component, args);
        }

        static void Device(string sensor, bool on)
        {
            // SystemInfo's support flags are read-only in Unity; this stub lets an input line
            // switch them on or off.
            if (sensor == "gyroscope")
                SystemInfo.supportsGyroscope = on;
            else if (sensor == "location")
                SystemInfo.supportsLocationService = on;
            else if (sensor == "accelerometer")
                SystemInfo.supportsAccelerometer = on;
            else
                throw new ArgumentException("Unknown sensor: " + sensor);
        }

        public static string Show(GameObject go)
        {
            var line = go.name + ": " + (go.activeInHierarchy ? "active" : "inactive") + ", position " + go.transform.position + ", angles " + go.transform.eulerAngles;
            var text = go.GetComponent<Text>();
            if (text != null)
                line += ", text \"" + text.text + "\"";
            var image = go.GetComponent<Image>();
            if (image != null)
                line += ", sprite " + (image.sprite == null ? "none" : image.sprite.name);
            var group = go.GetComponent<CanvasGroup>();
            if (group != null)
                line += ", alpha " + group.alpha.ToString("F2", CultureInfo.InvariantCulture);
            return line;
        }
    }
}
