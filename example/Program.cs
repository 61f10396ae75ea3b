/*
 * Runs the control outside a browser. Main puts the control in a form, and with no arguments it
 * simply runs the window until the window is closed. Otherwise it splits the arguments at each "+"
 * and passes each group to Call. Call finds an overload of that name whose parameters Arguments
 * can fill from the strings, invokes it, and prints the result and the control's ErrorMsg. One
 * control serves every group, so whatever an earlier call sets up, such as Init reading the
 * settings, still holds for the later calls.
 */
namespace ASClientExample
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using ASClient;

    // Does the host page's part: shows the control in a window and, given a method name
    // and its arguments, calls that method of the control by name as a page's script does;
    // several calls, separated by "+", are made in turn on the same control.
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that creates its controls.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            ASClientControl control = new ASClientControl();
            Form page = new Form();
            page.Text = "ASClient";
            page.ClientSize = control.Size;
            page.Controls.Add(control);
            // When arguments are given, the form is shown but no message loop runs; the calls are
            // made straight afterwards on this thread.
            page.Show();
            if (args.Length == 0)
            {
                Application.Run(page);
                return 0;
            }

            // Example with "Init + VerifyCms abc": "+" is at index 1, so the first group is
            // args[0..1), which is Init. start becomes 2, no "+" follows, end is 3, and the second
            // group is VerifyCms, abc.
            for (int start = 0; start < args.Length; )
            {
                int end = Array.IndexOf(args, "+", start);
                if (end < 0)
                {
                    end = args.Length;
                }
                int code = Call(control, args.Skip(start).Take(end - start).ToArray());
                // The first call that does not return 0 ends the run with its code, and the later
                // groups are not made.
                if (code != 0)
                {
                    return code;
                }
                start = end + 1;
            }
            return 0;
        }

        // Makes one call, a method name and its arguments, on the control: 0 when made,
        // 2 when no method fits, 1 when it throws.
        private static int Call(ASClientControl control, string[] args)
        {
            string[] arguments = args.Skip(1).ToArray();
            MethodInfo method = null;
            object[] values = null;
            // Overloads with fewer string parameters are tried first, so typed overloads win when
            // the text parses. For the arguments "x 5", (string, int) is tried before (string,
            // string). Ties keep the order that reflection gives.
            foreach (MethodInfo candidate in typeof(ASClientControl)
                .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == args[0])
                .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
            {
                values = Arguments(candidate.GetParameters(), arguments);
                if (values != null)
                {
                    method = candidate;
                    break;
                }
            }
            if (method == null)
            {
                Console.Error.WriteLine("No method {0} of ASClientControl takes these {1} arguments.", args[0], arguments.Length);
                return 2;
            }

            object result;
            try
            {
                // Static members such as RegisterClass are invoked with a null target.
                result = method.Invoke(method.IsStatic ? null : control, values);
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps the exception that the method itself throws, and the inner
                // exception is the one printed.
                Console.Error.WriteLine(ex.InnerException);
                return 1;
            }
            // A string[] result prints one element per line, another non-null result prints its
            // ToString, and a void method returns null and prints nothing.
            if (result is string[] lines)
            {
                foreach (string line in lines)
                {
                    Console.WriteLine(line);
                }
            }
            else if (result != null)
            {
                Console.WriteLine(result);
            }
            // This runs even after a call that returned normally, because the control reports
            // failures through ErrorMsg and empty results. In that case the exit code stays 0.
            if (!string.IsNullOrEmpty(control.ErrorMsg))
            {
                Console.Error.WriteLine(control.ErrorMsg);
            }
            return 0;
        }

        // The arguments as the parameters' types, or null when one does not fit.
        private static object[] Arguments(ParameterInfo[] parameters, string[] arguments)
        {
            // Counts must match exactly, so an overload's optional parameters must still be given.
            if (parameters.Length != arguments.Length)
            {
                return null;
            }
            object[] values = new object[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type == typeof(string))
                {
                    values[i] = arguments[i];
                }
                else if (type == typeof(int) && int.TryParse(arguments[i], out int number))
                {
                    values[i] = number;
                }
                else if (type == typeof(bool) && bool.TryParse(arguments[i], out bool flag))
                {
                    values[i] = flag;
                }
                else if (type.IsEnum && Enum.IsDefined(type, arguments[i]))
                {
                    // Enum.IsDefined with a string matches member names exactly. "NoCheck" parses,
                    // but "nocheck" or "0" make the overload unfit.
                    values[i] = Enum.Parse(type, arguments[i]);
                }
                else
                {
                    // Parameters of any other type cannot be filled from text, so overloads that
                    // have them are never chosen.
                    return null;
                }
            }
            return values;
        }
    }
}
