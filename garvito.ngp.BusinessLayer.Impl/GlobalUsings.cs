// 044 names the offer property names by their namespace's last part (OffersPropertyNames.PropertyName.ORIGIN).
global using OffersPropertyNames = garvito.ngp.Common.OffersPropertyNames;
