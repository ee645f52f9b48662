using System;
class Hello
{
	//reuse//code//Greet//Prints a greeting
	static void Main(string[] args)
	{
		// Prints only with no arguments; the Greet markers export Main.
		if (args.Length < 1 && true) Console.WriteLine("Hello");
	}
	//reuse//code//Greet//
	const int nCount = 5; //reuse//code//Count//!LINE
}
