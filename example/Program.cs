// Does the desktop client's part: creates KSlJurad, points it at the server given on the command
// line, then makes one call a line of standard input, e.g. "EjecutarSQL|SELECT ?;7": the member's
// name and its input arguments, separated by '|'. An object[] argument holds its values separated
// by ';'. An empty field is null for a string and DBNull, the Variant Null, for an object.
using System;
using System.Linq;
using System.Reflection;

namespace KSlJuradBD.Example
{
    static class Program
    {
        /// <summary>
        /// The object parameters that the service takes as object[].
        /// </summary>
        static readonly string[] Arreglos = { "p_data_in", "pDataIN", "pArrPrograma", "Data" };

        static void Main(string[] args)
        {
            KSlJurad jurad = new KSlJurad();
            jurad.Set_Appserver(args[0], args[1]);
            string linea;
            while ((linea = Console.ReadLine()) != null)
            {
                try
                {
                    string[] campos = linea.Split('|');
                    MethodInfo metodo = typeof(KSlJurad).GetMethod(campos[0]);
                    ParameterInfo[] parametros = metodo.GetParameters();
                    object[] valores = new object[parametros.Length];
                    int campo = 1;
                    foreach (ParameterInfo p in parametros.Where(p => !p.IsOut && p.Name != "OwnerData"))
                    {
                        valores[p.Position] = Convertir(p, campos[campo++]);
                    }
                    object resultado = metodo.Invoke(jurad, valores);
                    if (metodo.ReturnType != typeof(void)) Console.WriteLine("= " + Texto(resultado));
                    foreach (ParameterInfo p in parametros.Where(p => p.ParameterType.IsByRef))
                    {
                        Console.WriteLine(p.Name + " = " + Texto(valores[p.Position]));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine((ex.InnerException ?? ex).Message);
                }
            }
            jurad.Dispose();
        }

        static object Convertir(ParameterInfo p, string campo)
        {
            Type tipo = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
            if (tipo == typeof(int)) return int.Parse(campo);
            if (tipo == typeof(string)) return campo == "" ? null : campo;
            if (campo == "") return DBNull.Value;
            return Arreglos.Contains(p.Name) ? campo.Split(';').ToArray<object>() : (object)campo;
        }

        static string Texto(object valor)
        {
            if (valor is DBNull) return "Null";
            object[] arreglo = valor as object[];
            return arreglo != null ? string.Join(", ", arreglo.Select(Texto)) : Convert.ToString(valor);
        }
    }
}
