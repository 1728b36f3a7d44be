// Stand-in for SQL Server's client (System.Data.SqlClient), handing on to MariaDB through MySql.Data.
// This part turns the T-SQL that the app sends into MariaDB SQL, outside string literals and comments:
//   [dbo].[x], dbo.x -> x;  [x] -> `x`;  ISNULL( -> IFNULL(;  GETDATE() -> NOW();
//   SCOPE_IDENTITY() -> LAST_INSERT_ID();  EXEC p a, b -> CALL p(a, b) (OUTPUT arguments left out);
//   a + 'x' + b -> CONCAT(a, 'x', b) (a chain of + with a string literal in it);
//   a backslash in a literal is doubled (T-SQL keeps it as it is, MariaDB would read an escape).
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        private enum Tipo { Espaco, Literal, Nome, Simbolo }

        private sealed class Token
        {
            public Tipo Tipo;
            public string Texto;
            public Token(Tipo tipo, string texto) { Tipo = tipo; Texto = texto; }
            public bool E(string s) => Tipo != Tipo.Literal && Texto.Equals(s, StringComparison.OrdinalIgnoreCase);
        }

        private static readonly Dictionary<string, string> Funcoes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "IFNULL" }, { "GETDATE", "NOW" }, { "SCOPE_IDENTITY", "LAST_INSERT_ID" }
        };

        public static string ParaMariaDB(string sql)
        {
            var saida = new List<Token>();
            foreach (List<Token> comando in Comandos(Tokens(sql)))
            {
                List<Token> t = Nomes(comando);
                Concatenacoes(t);
                saida.AddRange(Exec(t));
            }
            return string.Concat(saida.Select(x => x.Texto));
        }

        private static List<Token> Tokens(string s)
        {
            var l = new List<Token>();
            for (int i = 0, j; i < s.Length; i = j)
            {
                char c = s[i];
                char d = i + 1 < s.Length ? s[i + 1] : '\0';
                j = i + 1;
                if (char.IsWhiteSpace(c))
                {
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                    l.Add(new Token(Tipo.Espaco, s.Substring(i, j - i)));
                }
                else if ((c == '-' && d == '-') || (c == '/' && d == '*'))
                {
                    int f = c == '-' ? s.IndexOf('\n', i) : s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    j = f < 0 ? s.Length : c == '-' ? f : f + 2;
                    l.Add(new Token(Tipo.Espaco, s.Substring(i, j - i)));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && d == '\''))
                {
                    j = s.IndexOf('\'', i) + 1;
                    while (true)
                    {
                        int f = s.IndexOf('\'', j);
                        if (f < 0) { j = s.Length; break; }
                        j = f + 1;
                        if (j < s.Length && s[j] == '\'') j++; else break;
                    }
                    l.Add(new Token(Tipo.Literal, s.Substring(i, j - i).Replace("\\", "\\\\")));
                }
                else if (c == '[')
                {
                    j = s.IndexOf(']', i);
                    j = j < 0 ? s.Length : j + 1;
                    l.Add(new Token(Tipo.Nome, "`" + s.Substring(i + 1, j - i - 2).Replace("`", "``") + "`"));
                }
                else if (ParteDeNome(c))
                {
                    while (j < s.Length && ParteDeNome(s[j])) j++;
                    l.Add(new Token(Tipo.Nome, s.Substring(i, j - i)));
                }
                else
                    l.Add(new Token(Tipo.Simbolo, c.ToString()));
            }
            return l;
        }

        private static bool ParteDeNome(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

        /// <summary>Splits at each ';' (the ';' stays at the end of its command).</summary>
        private static IEnumerable<List<Token>> Comandos(List<Token> t)
        {
            var atual = new List<Token>();
            foreach (Token x in t)
            {
                atual.Add(x);
                if (x.Tipo == Tipo.Simbolo && x.Texto == ";") { yield return atual; atual = new List<Token>(); }
            }
            if (atual.Count > 0) yield return atual;
        }

        private static int Proximo(List<Token> t, int k)
        {
            for (k++; k < t.Count && t[k].Tipo == Tipo.Espaco; k++) { }
            return k;
        }

        private static int Anterior(List<Token> t, int k)
        {
            for (k--; k >= 0 && t[k].Tipo == Tipo.Espaco; k--) { }
            return k;
        }

        /// <summary>Drops the dbo schema and renames the T-SQL functions that MariaDB calls otherwise.</summary>
        private static List<Token> Nomes(List<Token> t)
        {
            var l = new List<Token>();
            for (int k = 0; k < t.Count; k++)
            {
                Token x = t[k];
                if ((x.E("dbo") || x.E("`dbo`")) && k + 1 < t.Count && t[k + 1].E("."))
                    k++;
                else if (x.Tipo == Tipo.Nome && Funcoes.TryGetValue(x.Texto, out string nova) && Proximo(t, k) < t.Count && t[Proximo(t, k)].E("("))
                {
                    l.Add(new Token(Tipo.Nome, nova)); // MariaDB wants the bracket right after a built-in function
                    k = Proximo(t, k) - 1;
                }
                else
                    l.Add(x);
            }
            return l;
        }

        /// <summary>Index of the bracket that matches the one at k, looking forward (passo 1) or back (-1).</summary>
        private static int Par(List<Token> t, int k, int passo)
        {
            for (int nivel = 0; k >= 0 && k < t.Count; k += passo)
            {
                if (t[k].E("(")) nivel += passo;
                else if (t[k].E(")")) nivel -= passo;
                if (nivel == 0) return k;
            }
            throw new ArgumentException("Parênteses desbalanceados no comando SQL.");
        }

        /// <summary>Last index of the operand that starts at k: a literal, a (qualified) name, a call, a bracket.</summary>
        private static int FimOperando(List<Token> t, int k)
        {
            if (t[k].E("(")) return Par(t, k, 1);
            if (t[k].Tipo == Tipo.Literal) return k;
            while (k + 2 < t.Count && t[k + 1].E(".") && t[k + 2].Tipo == Tipo.Nome) k += 2;
            return k + 1 < t.Count && t[k + 1].E("(") ? Par(t, k + 1, 1) : k;
        }

        /// <summary>First index of the operand that ends at k (the mirror of FimOperando).</summary>
        private static int InicioOperando(List<Token> t, int k)
        {
            if (t[k].E(")"))
            {
                k = Par(t, k, -1);
                if (k == 0 || t[k - 1].Tipo != Tipo.Nome) return k;
                k--;
            }
            else if (t[k].Tipo == Tipo.Literal) return k;
            while (k >= 2 && t[k - 1].E(".") && t[k - 2].Tipo == Tipo.Nome) k -= 2;
            return k;
        }

        private static bool Operando(List<Token> t, int k) =>
            k >= 0 && k < t.Count && (t[k].Tipo == Tipo.Literal || t[k].Tipo == Tipo.Nome || t[k].E("(") || t[k].E(")"));

        /// <summary>Turns each chain a + b + ... that holds a string literal into CONCAT(a, b, ...).</summary>
        private static void Concatenacoes(List<Token> t)
        {
            for (int k = 0; k < t.Count; k++)
            {
                if (!t[k].E("+")) continue;
                int a = Anterior(t, k), p = Proximo(t, k);
                if (!Operando(t, a) || !Operando(t, p) || t[a].E("(") || t[p].E(")")) continue;
                var limites = new List<(int ini, int fim)> { (InicioOperando(t, a), a), (p, FimOperando(t, p)) };
                for (int m = Anterior(t, limites[0].ini); m >= 0 && t[m].E("+") && Operando(t, Anterior(t, m)) && !t[Anterior(t, m)].E("("); m = Anterior(t, limites[0].ini))
                    limites.Insert(0, (InicioOperando(t, Anterior(t, m)), Anterior(t, m)));
                for (int m = Proximo(t, limites[^1].fim); m < t.Count && t[m].E("+") && Operando(t, Proximo(t, m)) && !t[Proximo(t, m)].E(")"); m = Proximo(t, limites[^1].fim))
                    limites.Add((Proximo(t, m), FimOperando(t, Proximo(t, m))));
                if (!limites.Any(o => o.ini == o.fim && t[o.ini].Tipo == Tipo.Literal)) continue;

                var novo = new List<Token> { new Token(Tipo.Nome, "CONCAT"), new Token(Tipo.Simbolo, "(") };
                foreach (var (ini, fim) in limites)
                {
                    if (novo.Count > 2) novo.Add(new Token(Tipo.Simbolo, ", "));
                    novo.AddRange(t.GetRange(ini, fim - ini + 1));
                }
                novo.Add(new Token(Tipo.Simbolo, ")"));
                int inicio = limites[0].ini;
                t.RemoveRange(inicio, limites[^1].fim - inicio + 1);
                t.InsertRange(inicio, novo);
                k = inicio + 1;
            }
        }

        /// <summary>EXEC[UTE] p a, b @x OUTPUT -> CALL p(a, b): the form that the MySQL branch of the app sends.</summary>
        private static List<Token> Exec(List<Token> t)
        {
            int k = Proximo(t, -1);
            if (k >= t.Count || !(t[k].E("EXEC") || t[k].E("EXECUTE"))) return t;
            int nome = Proximo(t, k);
            int fim = t.Count;
            while (fim > nome + 1 && (t[fim - 1].Tipo == Tipo.Espaco || t[fim - 1].E(";"))) fim--;

            var argumentos = new List<List<Token>> { new List<Token>() };
            for (int m = nome + 1, nivel = 0; m < fim; m++)
            {
                if (t[m].E("(")) nivel++;
                if (t[m].E(")")) nivel--;
                if (nivel == 0 && t[m].E(",")) argumentos.Add(new List<Token>());
                else argumentos[^1].Add(t[m]);
            }
            Func<Token, bool> espaco = x => x.Tipo == Tipo.Espaco;
            var valores = argumentos
                .Select(a => a.SkipWhile(espaco).Reverse().SkipWhile(espaco).Reverse().ToList())
                .Where(a => a.Count > 0 && !(a[^1].E("OUTPUT") || a[^1].E("OUT")))
                .Select(a => string.Concat(a.Select(x => x.Texto)));

            var l = t.Take(k).ToList();
            l.Add(new Token(Tipo.Nome, "CALL " + t[nome].Texto + "(" + string.Join(", ", valores) + ")"));
            l.AddRange(t.Skip(fim));
            return l;
        }
    }
}
