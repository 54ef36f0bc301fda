<%@ WebHandler Language="C#" Class="visitor_emanegment.Get_pdf" %>
