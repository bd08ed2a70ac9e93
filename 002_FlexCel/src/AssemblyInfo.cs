using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Information about this assembly is defined by the following
// attributes. 
//
// change them to the information which is associated with the assembly
// you compile.

[assembly: AssemblyCompany ("Example Software Ltd.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright (C) Example Software Ltd. V7.27")]
[assembly: AssemblyDescription ("FlexCel API is a very flexible, high precision, easy to use, native reporting tool for .Net Applications. It allows your users to make reports in Excel (No Excel Required) and lets you use them as templates in your applications.")]
[assembly: AssemblyTitle ("FlexCel")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyDelaySignAttribute(false)]
[assembly: AssemblyProduct("FlexCel")]
[assembly: AssemblyVersion("7.27.0.0")]
[assembly: AssemblyDefaultAlias("FlexCel.NET")]
[assembly: Guid("C591F7B0-EE1F-4E16-8CF6-221DE403FE73")]
[assembly: System.CLSCompliant(true)]
#if(FULL) || (PRO)
[assembly: InternalsVisibleTo("FlexCel.Azure4.7,PublicKey=0024000004800000940000000602000000240000525341310004000001000100b16f8c9072c2cc6704e34b8d914e1fe5346be8c8e8b583584c2b7b5bf0c431a5ac90424e58f7ec48640ec9d86ce89ebc4d538b399c6c34c560c98f765126ee611caca7d9e1392131c8c93c60ec06d5ecc4eda021192f5a607b2c65fb4b76c6ed9f29a527b0ed5698638ede7fbd430032e30b8df98ed021ec52f69007a661d")]	
[assembly: InternalsVisibleTo("FlexCel.Azure,PublicKey=0024000004800000940000000602000000240000525341310004000001000100b16f8c9072c2cc6704e34b8d914e1fe5346be8c8e8b583584c2b7b5bf0c431a5ac90424e58f7ec48640ec9d86ce89ebc4d538b399c6c34c560c98f765126ee611caca7d9e1392131c8c93c60ec06d5ecc4eda021192f5a607b2c65fb4b76c6ed9f29a527b0ed5698638ede7fbd430032e30b8df98ed021ec52f69007a661d")]	
#endif
