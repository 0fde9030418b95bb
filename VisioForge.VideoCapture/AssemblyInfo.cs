using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("VisioForge.VideoCapture")]
[assembly: AssemblyDescription("VideoCapture Architecture Library")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("VisioForge")]
[assembly: AssemblyProduct("VisioForge Video Capture SDK .Net")]
[assembly: AssemblyCopyright("Copyright © 2018 VisioForge")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("5.6.0.20")]
[assembly: AssemblyFileVersion("5.6.0.20")]
