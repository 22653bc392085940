Incident 1042: SMTP message, policy "Customer Data", 3 matches
