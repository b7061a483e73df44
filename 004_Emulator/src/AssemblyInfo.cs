using System.Reflection;
using System.Runtime.InteropServices;
// Informações gerais sobre um assembly são controladas por conjunto de atributos. Altere estes 
// valores de atributo para modificar as informações associadas a um assembly.

// Revise os valores dos atributos do assembly

[assembly: AssemblyTitle("Emulator")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Emulator")]
[assembly: AssemblyCopyright("Copyright ©  2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Definir ComVisible como false torna os tipos neste assembly invisíveis 
// para componentes COM. Caso precise acessar um tipo neste assembly de 
// COM, defina o atributo ComVisible como true nesse tipo.

[assembly: ComVisible(false)]

// O GUID a seguir será destinado à ID de typelib se este projeto for exposto para COM

[assembly: Guid("2ca040c1-c14e-471a-8b63-9f3ef8385769")]

// As informações da versão de uma montagem consistem nos quatro valores a seguir:
//
//      Versão Principal
//      Versão Secundária 
//      Número da Versão
//      Revisão
//
// É possível especificar todos os valores ou indicar os números de Build e Revisão padrão 
// usando o "*" como mostrado abaixo:
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Emulator.Tests")]
