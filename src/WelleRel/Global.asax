<%@ Application Codebehind="Global.asax.cs" Inherits="WelleRel.MvcApplication" Language="C#" %>
