<%@ WebHandler Language="C#" Class="visitor_emanegment.get_pdf_perm_ltr" %>
