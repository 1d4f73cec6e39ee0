/*
 * Reads expressions from the console in a loop and evaluates each with one ParseComplex instance,
 * printing the complex result and the average time per evaluation. After each entered expression,
 * a fixed expression in x, y, z and t is timed twice: once from its string, then with Evaluate
 * given only the parser's vars. Variables are added on the first pass and kept across later
 * passes. Any exception prints its message, waits for a key and ends the program.
 */
using System;

static class Module1
{
    public static void Main()
    {
        string expr = "";
        ParseComplex parser = new ParseComplex();
        ParseComplex_Csharp.Math10.Complex res = null;
        // Sets how many times each evaluation repeats; the printed average is total elapsed
        // milliseconds divided by it, so 10 runs taking 5 ms would show 0.5.
        int counter = 1;
        do
        {
            try
            {
                // Loops until a non-empty line is entered; expr is reset to "" at the end of each
                // pass so the prompt shows again. The end of the input counts as "s".
                while (expr == "")
                {
                    Console.WriteLine("Please, type in the expression to calculate (s to exit):");

                    expr = Console.ReadLine() ?? "s";
                }
                if (expr == "s")
                    break;
                // Ticks are 100-nanosecond units, and the TimeSpan built from their difference
                // converts them to milliseconds.
                long startTime = DateTime.Now.Ticks;
                
                for (int i = 1; i <= counter; i++)
                    res = parser.Evaluate(expr);
                TimeSpan etime1 = new TimeSpan(DateTime.Now.Ticks - startTime);
                Console.WriteLine($"{res.ToStringComplex(parser.decimals, parser.Imaginary, parser.CultureInfo)} ({counter} iterations, average time = {etime1.TotalMilliseconds / counter} miliseconds");
                Console.WriteLine("");
                //Test for vars
                expr = "y/((1-(x+1/4)^30)/(z-(1+1/t)))";
                startTime = DateTime.Now.Ticks;
                // Checking Count keeps the variables from being added and printed again on later
                // passes.
                if (parser.vars.Count == 0)
                {
                    parser.vars.Add("x", ParseComplex_Csharp.Math10.Complex.one);
                    parser.vars.Add("y", new (1600));
                    parser.vars.Add("z", ParseComplex_Csharp.Math10.Complex.one);
                    parser.vars.Add("t", new (4));
                    foreach (var kvp in parser.vars) {
                        Console.WriteLine(kvp.Key + " = " + kvp.Value?.ToString());
                    }
                }
                for (int i = 1; i <= counter; i++)
                    res = parser.Evaluate(expr);
                TimeSpan etime = new TimeSpan(DateTime.Now.Ticks - startTime);
                Console.WriteLine(expr);
                Console.WriteLine($"Eval. string = {res.ToStringComplex(parser.decimals, parser.Imaginary, parser.CultureInfo)} ({counter} iterations, average time = {etime.TotalMilliseconds / counter} miliseconds");
                //Evaluation with vars.
                startTime = DateTime.Now.Ticks;
                for (int i = 1; i <= counter; i++)
                    res = parser.Evaluate(parser.vars);
                etime = new TimeSpan(DateTime.Now.Ticks - startTime);
                Console.WriteLine(expr);
                Console.WriteLine(
                    $"Eval. vars. = {res.ToStringComplex(parser.decimals, parser.Imaginary, parser.CultureInfo)}" +
                    $" ({counter} iterations, average time = {etime.TotalMilliseconds / counter} miliseconds" 
                );
                Console.WriteLine("------ * --- * ------");
                // Clearing expr sends the next pass back into the prompt loop.
                expr = "";
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Waits for a key so the message stays visible before break leaves Main.
                Console.ReadKey();
                break;
            }

        } while (expr != "s");
    }

}
