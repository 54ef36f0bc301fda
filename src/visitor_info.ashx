<%@ WebHandler Language="C#" Class="visitor_emanegment.visitor_info1" %>
