// Stand-in for Vector CANoe's COM automation objects. CANoe is a host program that is not on
// these machines, so this file only keeps one measurement state and one value per environment
// variable for the whole process. It runs no CAPL, no LIN and no device.

using System.Collections.Generic;

namespace CANoe
{
    /// <summary>	Handles a new value written to an environment variable. </summary>

    public delegate void EnvironmentVariableChangeHandler(object Value);

    /// <summary>	The part of the application object that quits CANoe. </summary>

    public interface IApplication3
    {
        /// <summary>	Quits CANoe. </summary>

        void Quit();
    }

    /// <summary>	One connection to the single running CANoe. </summary>

    public class Application : IApplication3
    {
        // What every connection in the process shares: the measurement state, the written values
        // and every variable handed out, so that a write can reach the other connections.
        internal static bool running;
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        internal static List<EnvironmentVariable> variables = new List<EnvironmentVariable>();

        /// <summary>	Connects to CANoe. </summary>

        public Application()
        {
            Measurement = new Measurement();
            Environment = new Environment();
        }

        /// <summary>	Gets the measurement. </summary>

        public Measurement Measurement { get; private set; }

        /// <summary>	Gets the environment that holds the variables. </summary>

        public Environment Environment { get; private set; }

        /// <summary>
        /// Stops the measurement, forgets the values and handlers, and ends the host's message loop,
        /// as quitting CANoe closes the panel that holds the control.
        /// </summary>

        public void Quit()
        {
            running = false;
            values.Clear();
            variables.Clear();
            System.Windows.Forms.Application.Exit();
        }
    }

    /// <summary>	The measurement of the running CANoe. </summary>

    public class Measurement
    {
        /// <summary>	Gets whether the measurement runs. </summary>

        public bool Running
        {
            get { return Application.running; }
        }

        /// <summary>	Starts the measurement. </summary>

        public void Start()
        {
            Application.running = true;
        }

        /// <summary>	Stops the measurement. </summary>

        public void Stop()
        {
            Application.running = false;
        }
    }

    /// <summary>	The environment variables seen through one connection. </summary>

    public class Environment
    {
        /// <summary>	Gets the variable of the given name. </summary>

        public EnvironmentVariable GetVariable(string name)
        {
            EnvironmentVariable variable = new EnvironmentVariable(name);
            Application.variables.Add(variable);
            return variable;
        }
    }

    /// <summary>	An environment variable got through one connection. </summary>

    public class EnvironmentVariable
    {
        private string name;

        internal EnvironmentVariable(string name)
        {
            this.name = name;
        }

        /// <summary>	Raised on every connection's variable when a write changes the value. </summary>

        public event EnvironmentVariableChangeHandler OnChange;

        /// <summary>	Gets or sets the value; a variable never written reads 0. </summary>

        public object Value
        {
            get
            {
                object value;
                return Application.values.TryGetValue(name, out value) ? value : 0;
            }
            set
            {
                if (Equals(Value, value))
                {
                    return;
                }
                Application.values[name] = value;
                foreach (EnvironmentVariable variable in Application.variables.ToArray())
                {
                    if (variable.name == name && variable.OnChange != null)
                    {
                        variable.OnChange(value);
                    }
                }
            }
        }
    }
}
