<%@ Page Language="C#" AutoEventWireup="true" Inherits="NetNetAlliedProducts" %>
