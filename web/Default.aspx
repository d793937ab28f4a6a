<%@ Page Language="C#" AutoEventWireup="true" Inherits="Default" %>
