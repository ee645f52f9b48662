/*
 * Tests for the codex tool. Each test writes C# sources into a temporary folder and runs the codex
 * assembly's own entry point with command-line arguments. It then checks the exit code and the
 * text of the XML or cleaned files it writes. xUnit builds a new class instance for every test, so
 * each test gets its own folder.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace Microsoft.Xanx.Build.Tests
{
	//runs codex through its own entry point on a temporary folder, as a user's run would
	public class CodexTests
	{
		/// <summary>
		/// Sample with one "Hello" marker pair and a description. The expected output turns tabs
		/// into four spaces and escapes the comparison, so "a &lt; b &amp;&amp; c" becomes "a
		/// &amp;lt; b &amp;amp;&amp;amp; c".
		/// </summary>
		private const string m_sHello = "class A\n{\n\t//reuse//code//Hello//Prints a greeting\n\tvoid F()\n\t{\n\t\tif (a < b && c) G();\n\t}\n\t//reuse//code//Hello//\n}\n";
		private readonly string m_sDir = Directory.CreateTempSubdirectory("codex").FullName;
		/// <summary>
		/// Src ends with a directory separator, so codex receives a folder path rather than a file
		/// name.
		/// </summary>
		private string Src => Path.Combine(m_sDir, "proj") + Path.DirectorySeparatorChar;
		private string Out => Path.Combine(m_sDir, "out");

		/// <summary>
		/// Main is loaded by assembly name and must return int. The argument array is wrapped as
		/// the single parameter of the entry point.
		/// </summary>
		private static int Run(params string[] args)
		{	return (int)Assembly.Load("codex").EntryPoint.Invoke(null, new object[] {args});
		}

		private void Write(string sFile, string sText)
		{	string sPath = Path.Combine(m_sDir, sFile);
			// Creates nested folders such as proj/sub before the file is written.
			Directory.CreateDirectory(Path.GetDirectoryName(sPath));
			File.WriteAllText(sPath, sText);
		}

		[Fact]
		public void ExtractWritesXanxFile()
		{	Write("proj/A.cs", m_sHello);
			// The output name follows examples_{type}_{project}, and the project name here comes
			// from the source folder "proj".
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-o", Out, "-t", "xanx"));
			string sXml = File.ReadAllText(Path.Combine(Out, "examples_xanx_proj.xml"));
			Assert.Contains("<title>xanx:proj Examples</title>", sXml);
			Assert.Contains("<p>Prints a greeting</p>", sXml);
			Assert.Contains("<code export=\"Hello\">void F()\n{\n    if (a &lt; b &amp;&amp; c) G();\n}</code>", sXml);
			Assert.Single(Directory.GetFiles(Out));
		}

		[Fact]
		public void RecurseNamesSubfolderAfterItsProject()
		{	Write("proj/A.cs", m_sHello);
			// A .csproj in the subfolder makes that folder's output take the name "Lib" instead of
			// "sub".
			Write("proj/sub/Lib.csproj", "<Project />");
			Write("proj/sub/B.cs", "//reuse//code//Bee//\nint b;\n//reuse//code//Bee//\n");
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-o", Out, "-t", "t", "-r"));
			Assert.True(File.Exists(Path.Combine(Out, "examples_t_proj.xml")));
			Assert.Contains("<code export=\"Bee\">int b;</code>", File.ReadAllText(Path.Combine(Out, "examples_t_Lib.xml")));
		}

		[Fact]
		public void UsageAndArgumentErrors()
		{	Assert.Equal(0, Run("-?"));
			// With no arguments the tool returns -10. With sources but neither -o nor -c it
			// returns -20.
			Assert.Equal(-10, Run());
			Assert.Equal(-20, Run(Src, "-s", "*.cs"));
		}

		[Fact]
		public void CleanAloneCleansEveryFile()
		{	Write("proj/A.cs", "//reuse//code//X//\nint a;\nint x = 5; //reuse//code//One//!LINE\n//reuse//code//X//\n");
			Write("proj/B.cs", "class B\n{\n}");
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-c", Path.Combine(m_sDir, "clean")));
			Assert.Equal("int a;\nint x = 5; \n", File.ReadAllText(Path.Combine(m_sDir, "clean", "A.cs")));
			Assert.Equal("class B\n{\n}\n", File.ReadAllText(Path.Combine(m_sDir, "clean", "B.cs")));
			Assert.Empty(Directory.GetFiles(m_sDir, "examples_*", SearchOption.AllDirectories));
			// Relative path, so this checks the current working directory.
			Assert.False(File.Exists("examples__proj.xml"));
		}

		[Fact]
		public void MarkerOptions()
		{	Write("proj/A.cs", "class A\n{\n\t//reuse//code//Ell//...// ellipsis block\n\tvoid F()\n\t{\n\t\tint y = 0;\n\t\t//reuse//code//Ell//\\\\// more code here\\\\...\n\t}\n"
				+ "\tint x = 5; //reuse//code//Single//!LINE\n\t//reuse//code//If//#if0\n\tint a;\n#if 0\n\tint hidden;\n#endif\n\t//reuse//code//If//\n}\n");
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-o", Out, "-c", Path.Combine(m_sDir, "clean")));
			string sXml = File.ReadAllText(Path.Combine(Out, "examples__proj.xml"));
			// The "..." option adds a leading ellipsis line. The closing marker's trailing text
			// becomes a comment line and an ellipsis line.
			Assert.Contains("<p>ellipsis block</p>\n<code export=\"Ell\">...\nvoid F()\n{\n    int y = 0;\n    // more code here\n    ...</code>", sXml);
			Assert.Contains("<code export=\"Single\">int x = 5;</code>", sXml);
			// A block without a description gets the default "Code export" paragraph, and #if 0
			// lines are dropped.
			Assert.Contains("<p>Code export 'If':</p>\n<code export=\"If\">int a;</code>", sXml);
		}

		[Fact]
		public void ProjectNamesXanxFile()
		{	Write("proj/A.cs", m_sHello);
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-o", Out, "-t", "xanx", "-p", "Foo"));
			Assert.Contains("<title>xanx:Foo Examples</title>", File.ReadAllText(Path.Combine(Out, "examples_xanx_Foo.xml")));
		}

		[Fact]
		public void XdkWritesLegacyFile()
		{	Write("proj/A.cs", m_sHello);
			Assert.Equal(0, Run(Src, "-s", "*.cs", "-o", Out, "-t", "xanx", "-xdk"));
			// With -xdk the file is named after the project and the output folder, here
			// "proj[out].xml".
			string sXdk = File.ReadAllText(Path.Combine(Out, "proj[out].xml"));
			Assert.Contains("<topic type=\"reuse\">xanx:proj</topic>", sXdk);
			Assert.Contains("<reuse block=\"Hello\">\nvoid F()\n{\n    if (a &lt; b &amp;&amp; c) G();\n}</reuse>", sXdk);
			Assert.EndsWith("</xdk>\n", sXdk);
		}
	}
}
