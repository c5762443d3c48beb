return { -- the goods a gift code id grants; none are shipped
}
