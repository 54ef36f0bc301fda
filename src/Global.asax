<%@ Application Inherits="visitor_emanegment.Global" Language="C#" %>
