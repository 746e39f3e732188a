using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using Xunit;
using Xunit.Abstractions;

namespace TalreLin.Tests
{
	public class TmpRulesExplore : LevelTest
	{
		readonly ITestOutputHelper o;
		public TmpRulesExplore(ITestOutputHelper o) { this.o = o; }
		static CardLine Line(string equation)
		{
			var sides = equation.Split('=');
			var level = (IDictionary<string, object>)Json.Deserialize(Level("00", sides[0], sides[1]));
			return (CardLine)LevelPrototype.BuildFromJson((IDictionary<string, object>)level["config"], "Chapter01", "00", true).m_EqtLine.Clone();
		}
		[Fact]
		public void Verif()
		{
			Start();
			foreach (var (a, b) in new[] {
				("mult(N2;Key)=N6", "Key=div(N6;N2)"), ("mult(N2;Key)=N6", "Key=div(N6;N3)"), ("mult(N2;Key)=N6", "mult(N2;Key)=N6"),
				("mult(N2;Key) N1=N7", "mult(N2;Key)=N6"), ("mult(N2;Key) N1=N7", "mult(N2;Key)=N7 -N1"), ("mult(N2;Key) N1=N7", "mult(N2;Key)=N8"),
				("div(Key;N2)=N3", "Key=mult(N3;N2)"), ("div(Key;N2)=N3", "Key=N6"), ("Key N3=N5", "N5=Key N3"), ("Key N3=N5", "-N5=-Key -N3"),
				("mult(N2;add(Key;N1))=N6", "mult(N2;Key) N2=N6"), ("mult(N2;add(Key;N1))=N6", "mult(N2;Key) N1=N6"),
				("Key N3 N2=N5", "Key N3 N2 N1=N5"), ("Key N3=N5 N2", "Key N3=N5"), ("Key N3=N5", "Key N3 N0=N5"),
				("Key=N5", "Key=-N5"), ("Key N3=N5", "-Key N3=N5"), ("Key N3=N5", "Key=N2 N0"),
			})
			{
				var v = new VerificationManager();
				var r = v.ProcessVerif(Line(a), Line(b));
				o.WriteLine($"{Line(a).Print()} vs {Line(b).Print()}: {r} {v.m_LErrorRect.Count}/{v.m_LErrorRectInHist.Count}");
			}
		}
	}
}
