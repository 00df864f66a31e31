using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

// 有关程序集的一般信息由以下
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("SongRemote")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Studio")]
[assembly: AssemblyProduct("SongRemote")]
[assembly: AssemblyCopyright("Copyright © Example Studio 2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //主题特定资源词典所处位置
                                     //(用于当资源未在页面中
                                     //或应用程序资源字典中找到时)
    ResourceDictionaryLocation.SourceAssembly //常规资源词典所处位置
                                              //(用于当资源未在页面中，
                                              //应用程序或任何主题特定资源词典中找到时)
)]

// 程序集的版本信息由下列四个值组成: 
//
//      主版本
//      次版本 
//      内部版本号
//      修订号
//
[assembly: AssemblyVersion("1.0.0.10")]
[assembly: AssemblyFileVersion("1.0.0.10")]
